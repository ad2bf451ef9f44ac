/*
 * Defines reads of QC infos (paged, by id, or for editing), the distinct lot numbers of a lab
 * department, and adding and updating an info.
 */
using Volo.Abp.Application.Dtos;
using Volo.Abp.Application.Services;

namespace gardenor.lims.qc.QC.Info
{
    public interface IQCInfoAppService : IApplicationService
    {
        Task<PagedResultDto<QCInfoDto>> GetListAsync(QCInfoGetListInput input);
        Task<QCInfoDto> GetAsync(Guid id);
        Task<List<string>> GetQcLotNumbersByLabDepertmentIdAsync(int labDepartmentId);
        Task<CreateUpdateQCInfoDto> GetInfoForUpdateWithLevelAsync(Guid id);
        Task<QCInfoDto> GetWithLevelAsync(Guid id);
        Task<QCInfoSaveResultDto> AddInfoAsync(CreateUpdateQCInfoDto input);
        Task UpdateAsync(Guid id, CreateUpdateQCInfoDto input);
    }
}
