/*
 * Lists the configurations a result can be entered against, and stores new results after
 * ControlRuleManager has evaluated them.
 */
using gardenor.lims.qc.EntityFrameworkCore;
using gardenor.lims.qc.Review;
using Microsoft.EntityFrameworkCore;

namespace gardenor.lims.qc.Results
{
    public class QCResultAppService : IQCResultAppService
    {
        private readonly qcDbContext DbContext;
        private readonly ControlRuleManager ControlRuleManager;

        public QCResultAppService(qcDbContext dbContext, ControlRuleManager controlRuleManager)
        {
            DbContext = dbContext;
            ControlRuleManager = controlRuleManager;
        }

        /// <summary>
        /// The active configurations of the test that have an active row for the instrument.
        /// </summary>
        public Task<List<QCResultLevelDto>> GetConfigurationsAsync(int testId, int instrumentId)
        {
            // Text is the level name, " - ", then the lot number, such as "Level 1 - " plus the
            // lot; sorting by QCLevelId puts Level 1 to 3 before Negative and Positive.
            return DbContext.QCConfigurations
                .Where(x => x.Active && x.TestId == testId && x.IndividualConfigurations.Any(r => r.Active && r.InstrumentId == instrumentId))
                .OrderBy(x => x.QCInfo.QCLevelId)
                .Select(x => new QCResultLevelDto { Id = x.Id, Text = x.QCInfo.QCLevel.Name + " - " + x.QCInfo.QCLotNumber }).ToListAsync();
        }

        public async Task<QCResultDto> CreateAsync(CreateQCResultDto input, int labLocationId)
        {
            // Required inputs are read with .Value, which relies on validation having rejected
            // nulls; labLocationId comes from the caller, not the DTO.
            var result = new QCResult
            {
                Id = Guid.NewGuid(),
                QCConfigurationId = input.QCConfigurationId.Value,
                TestId = input.TestId.Value,
                InstrumentId = input.InstrumentId.Value,
                Result = input.Result,
                TextResult = input.TextResult,
                ResultDate = input.ResultDate.Value,
                CreationTime = DateTime.Now,
                Flags = input.Flags,
                LabLocationId = labLocationId
            };
            // Evaluated before it is added to the context. The returned RejectedRules and
            // WarningRules are whatever the result holds after this call, as nothing else here
            // sets them.
            await ControlRuleManager.EvaluateAsync(result).ConfigureAwait(false);
            DbContext.QCResults.Add(result);
            await DbContext.SaveChangesAsync().ConfigureAwait(false);
            return new QCResultDto { Id = result.Id, RejectedRules = result.RejectedRules, WarningRules = result.WarningRules };
        }
    }
}
