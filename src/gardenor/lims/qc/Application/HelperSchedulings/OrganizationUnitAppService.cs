/*
 * Pages the instrument list fetched through GlabProxy, turning each item's Key and Value into an
 * id and a display name.
 */
using gardenor.lims.qc.GlabProxy;
using gardenor.lims.qc.QC.DDLsResult;
using Newtonsoft.Json;
using Volo.Abp.Application.Dtos;

namespace gardenor.lims.qc.HelperSchedulings
{
    public class OrganizationUnitAppService : IOrganizationUnitAppService
    {
        private readonly IConfiguredGlabProxy GlabProxy;

        public OrganizationUnitAppService(IConfiguredGlabProxy glabProxy)
        {
            GlabProxy = glabProxy;
        }

        public async Task<PagedResultDto<OrganizationUnitDto>> GetListAsync(GetOrganizationUnitInput input)
        {
            // The whole list is fetched and parsed on every call, and paging happens in memory;
            // the response must carry Data.
            var instruments = JsonConvert.DeserializeObject<GlabDDLResultDto>(await GlabProxy.GetInstrumentsAsync().ConfigureAwait(false)).Data;
            // TotalCount is the full list size: with 25 instruments, SkipCount 20 and
            // MaxResultCount 10, the result holds 25 and 5 items.
            return new PagedResultDto<OrganizationUnitDto>(instruments.Count, instruments.Skip(input.SkipCount).Take(input.MaxResultCount)
                .Select(x => new OrganizationUnitDto { Id = x.Key, DisplayName = x.Value }).ToList());
        }
    }
}
