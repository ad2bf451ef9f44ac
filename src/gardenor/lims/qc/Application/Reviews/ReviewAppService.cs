using gardenor.lims.qc.EntityFrameworkCore;
using gardenor.lims.qc.GlabProxy;
using gardenor.lims.qc.QC.DDLsResult;
using Microsoft.EntityFrameworkCore;
using Newtonsoft.Json;
using Volo.Abp.Application.Dtos;

namespace gardenor.lims.qc.Reviews
{
    public class ReviewAppService : IReviewAppService
    {
        private readonly qcDbContext DbContext;
        private readonly IConfiguredGlabProxy GlabProxy;

        public ReviewAppService(qcDbContext dbContext, IConfiguredGlabProxy glabProxy)
        {
            DbContext = dbContext;
            GlabProxy = glabProxy;
        }

        public Task<List<string>> QCGetLots()
        {
            return DbContext.QCInfos.Select(x => x.QCLotNumber).Distinct().OrderBy(x => x).ToListAsync();
        }

        public async Task<ListResultDto<ReviewTestDto>> GetTestsAsync()
        {
            var tests = JsonConvert.DeserializeObject<GlabDDLResultDto>(await GlabProxy.GetTestsAsync().ConfigureAwait(false)).Data;
            return new ListResultDto<ReviewTestDto>(tests.Select(x => new ReviewTestDto { TestDefSiteId = x.Key, TestName = x.Value }).ToList());
        }
    }
}
