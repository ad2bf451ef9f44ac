using Volo.Abp.Application.Services;

namespace gardenor.lims.qc.Results
{
    public interface IQCResultAppService : IApplicationService
    {
        Task<List<QCResultLevelDto>> GetConfigurationsAsync(int testId, int instrumentId);
        Task<QCResultDto> CreateAsync(CreateQCResultDto input, int labLocationId);
    }

    /// <summary>
    /// A configuration offered as a level for a test and an instrument.
    /// </summary>
    public class QCResultLevelDto
    {
        public Guid Id { get; set; }
        public string Text { get; set; }
    }

    public class QCResultDto
    {
        public Guid Id { get; set; }
        public string RejectedRules { get; set; }
        public string WarningRules { get; set; }
    }
}
