/*
 * Defines a paged read of instruments as id and display name pairs. The input adds nothing to the
 * standard skip and take fields.
 */
using Volo.Abp.Application.Dtos;
using Volo.Abp.Application.Services;

namespace gardenor.lims.qc.HelperSchedulings
{
    /// <summary>
    /// The lab system's instruments.
    /// </summary>
    public interface IOrganizationUnitAppService : IApplicationService
    {
        Task<PagedResultDto<OrganizationUnitDto>> GetListAsync(GetOrganizationUnitInput input);
    }

    public class GetOrganizationUnitInput : PagedResultRequestDto
    {
    }

    public class OrganizationUnitDto
    {
        public int Id { get; set; }
        public string DisplayName { get; set; }
    }
}
