using Volo.Abp.Application.Dtos;
using Volo.Abp.Application.Services;

namespace gardenor.lims.qc.Reviews
{
    public interface IReviewAppService : IApplicationService
    {
        Task<List<string>> QCGetLots();
        Task<ListResultDto<ReviewTestDto>> GetTestsAsync();
    }

    public class ReviewTestDto
    {
        public int TestDefSiteId { get; set; }
        public string TestName { get; set; }
    }
}
