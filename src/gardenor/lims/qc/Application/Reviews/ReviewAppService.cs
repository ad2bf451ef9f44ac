/*
 * Serves the review pages from the qc database and the Glab proxy. GetResultsAsync narrows a query
 * of numeric results by each filter that was given. It then projects each result with its level,
 * lot, Glab test and instrument names, and the mean and SD of its configuration's row for that
 * instrument. AddTroubleshootingNoteAsync writes straight to the database. Once a result's note is
 * non-empty, ControlRuleManager's failed-result lookup no longer returns it.
 */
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
            // Each lot number appears once, sorted by the database, taken from all QC infos
            // whatever their lab location.
            return DbContext.QCInfos.Select(x => x.QCLotNumber).Distinct().OrderBy(x => x).ToListAsync();
        }

        public async Task<ListResultDto<ReviewTestDto>> GetTestsAsync()
        {
            var tests = JsonConvert.DeserializeObject<GlabDDLResultDto>(await GlabProxy.GetTestsAsync().ConfigureAwait(false)).Data;
            return new ListResultDto<ReviewTestDto>(tests.Select(x => new ReviewTestDto { TestDefSiteId = x.Key, TestName = x.Value }).ToList());
        }

        /// <summary>
        /// The numeric results matching the filters, oldest first; lotNumber holds comma-separated lots.
        /// </summary>
        public async Task<List<ReviewResultDto>> GetResultsAsync(DateTime? timeFrom, DateTime? timeTo, List<int> instrumentIds, int? testId, string lotNumber, List<int> levelIds)
        {
            // Results without a value are always left out, whatever filters follow.
            var query = DbContext.QCResults.Where(x => x.Result != null);
            // Both bounds are inclusive, and a null bound leaves that side open.
            if (timeFrom != null) query = query.Where(x => x.ResultDate >= timeFrom);
            if (timeTo != null) query = query.Where(x => x.ResultDate <= timeTo);
            // A null or empty list applies no filter; lots and levels below follow the same rule.
            if (instrumentIds?.Count > 0) query = query.Where(x => instrumentIds.Contains(x.InstrumentId));
            if (testId != null) query = query.Where(x => x.TestId == testId);
            // Example: "L1,,L2" gives ["L1", "L2"]. Entries are not trimmed, so "L1, L2" looks for
            // " L2".
            var lots = lotNumber?.Split(',', StringSplitOptions.RemoveEmptyEntries);
            if (lots?.Length > 0) query = query.Where(x => lots.Contains(x.QCConfiguration.QCInfo.QCLotNumber));
            if (levelIds?.Count > 0) query = query.Where(x => levelIds.Contains(x.QCConfiguration.QCInfo.QCLevelId));
            // Both name maps are fetched before the query and applied in the final projection; an
            // unknown id gets a null name.
            var test = await GlabDDLResultDto.NamesAsync(GlabProxy.GetTestsAsync()).ConfigureAwait(false);
            var instrument = await GlabDDLResultDto.NamesAsync(GlabProxy.GetInstrumentsAsync()).ConfigureAwait(false);
            return await query.OrderBy(x => x.ResultDate).Select(x => new ReviewResultDto
            {
                QCConfigurationId = x.QCConfigurationId,
                InstrumentId = x.InstrumentId,
                ResultDate = x.ResultDate,
                Result = x.Result,
                LevelName = x.QCConfiguration.QCInfo.QCLevel.Name,
                LotNumber = x.QCConfiguration.QCInfo.QCLotNumber,
                TestName = test.GetValueOrDefault(x.TestId),
                InstrumentName = instrument.GetValueOrDefault(x.InstrumentId),
                Mean = x.QCConfiguration.IndividualConfigurations.Where(r => r.InstrumentId == x.InstrumentId).Select(r => r.AssignedMean).FirstOrDefault(),
                SD = x.QCConfiguration.IndividualConfigurations.Where(r => r.InstrumentId == x.InstrumentId).Select(r => r.AssignedSD).FirstOrDefault(),
                RejectedRules = x.RejectedRules,
                WarningRules = x.WarningRules
            }).ToListAsync().ConfigureAwait(false);
        }

        /// <summary>
        /// Updates in the database without loading the result; an unknown id changes no row and
        /// raises no error.
        /// </summary>
        public Task AddTroubleshootingNoteAsync(Guid resultId, string note)
        {
            return DbContext.QCResults.Where(x => x.Id == resultId).ExecuteUpdateAsync(s => s.SetProperty(x => x.TroubleshootingNote, note));
        }
    }
}
