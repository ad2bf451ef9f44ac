/*
 * Declares the review service contract and its DTOs. The service returns lot numbers, the Glab
 * test list, filtered results with each configuration row's mean and SD for the charts, and saves
 * a troubleshooting note on a result.
 */
using Volo.Abp.Application.Dtos;
using Volo.Abp.Application.Services;

namespace gardenor.lims.qc.Reviews
{
    public interface IReviewAppService : IApplicationService
    {
        Task<List<string>> QCGetLots();
        Task<ListResultDto<ReviewTestDto>> GetTestsAsync();
        Task<List<ReviewResultDto>> GetResultsAsync(DateTime? timeFrom, DateTime? timeTo, List<int> instrumentIds, int? testId, string lotNumber, List<int> levelIds);
        Task AddTroubleshootingNoteAsync(Guid resultId, string note);
    }

    public class ReviewTestDto
    {
        /// <summary>
        /// Key of the Glab test list entry.
        /// </summary>
        public int TestDefSiteId { get; set; }
        public string TestName { get; set; }
    }

    /// <summary>
    /// A result for the review charts, with its configuration row's mean and SD.
    /// </summary>
    public class ReviewResultDto
    {
        public Guid QCConfigurationId { get; set; }
        public int InstrumentId { get; set; }
        public DateTime ResultDate { get; set; }
        public double? Result { get; set; }
        public string LevelName { get; set; }
        public string LotNumber { get; set; }
        public string TestName { get; set; }
        public string InstrumentName { get; set; }
        /// <summary>
        /// Zero when the configuration has no row for the result's instrument, because the service
        /// then falls back to the default value.
        /// </summary>
        public double Mean { get; set; }
        public double SD { get; set; }
        /// <summary>
        /// Comma-separated localized rule names written by ControlRuleManager; empty when no rule
        /// was violated.
        /// </summary>
        public string RejectedRules { get; set; }
        public string WarningRules { get; set; }
    }
}
