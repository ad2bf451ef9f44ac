/*
 * Checks a stored QC result against the Westgard rules of its configuration's template and finds
 * rejected results that still need a troubleshooting note. EvaluateAsync loads the configuration
 * with its per-instrument rows and template rules. It then collects the earlier results of the
 * same configuration and instrument inside the template's run window and turns them into SD
 * scores, newest first. Each rule that is not Inactive is tested through IsViolated, and the
 * localized names are written into RejectedRules or WarningRules.
 * GetFailedQCResultForTroubleshooting later reads those stored strings back and adds test and
 * instrument names from the Glab proxy.
 */
using gardenor.lims.qc.Domain.Shared.Review;
using gardenor.lims.qc.EntityFrameworkCore;
using gardenor.lims.qc.GlabProxy;
using gardenor.lims.qc.QC.DDLsResult;
using gardenor.lims.qc.Localization;
using gardenor.lims.qc.QC.Info;
using gardenor.lims.qc.Results;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Localization;

namespace gardenor.lims.qc.Review
{
    /// <summary>
    /// Checks QC results against the Westgard rules of their configuration's settings template.
    /// </summary>
    public class ControlRuleManager
    {
        private readonly qcDbContext DbContext;
        private readonly IConfiguredGlabProxy GlabProxy;
        /// <summary>
        /// Turns rule ids into display names through keys of the form RuleEnum:{id}.
        /// </summary>
        private readonly IStringLocalizer<qcResource> L;

        public ControlRuleManager(qcDbContext dbContext, IConfiguredGlabProxy glabProxy, IStringLocalizer<qcResource> localizer)
        {
            DbContext = dbContext;
            GlabProxy = glabProxy;
            L = localizer;
        }

        /// <summary>
        /// Checks a new result against its configuration row's mean and SD with each rule of the
        /// template that is not Inactive, over the earlier results of the same configuration and
        /// instrument within the template's run hours, and stores the names of the violated rules.
        /// </summary>
        public async Task EvaluateAsync(QCResult result)
        {
            // FirstAsync throws when no configuration has the result's id. The includes load the
            // instrument rows and the template rules that the checks below read.
            var configuration = await DbContext.QCConfigurations.Include(x => x.IndividualConfigurations)
                .Include(x => x.QCSettingsTemplate).ThenInclude(x => x.QCSettingsTemplateRules)
                .FirstAsync(x => x.Id == result.QCConfigurationId).ConfigureAwait(false);
            // Mean and SD come from the row for the result's instrument; when several rows match,
            // only the first is used.
            var row = configuration.IndividualConfigurations.FirstOrDefault(x => x.InstrumentId == result.InstrumentId);
            var template = configuration.QCSettingsTemplate;
            // Without a template, a row for the instrument or a numeric result, the method returns
            // and leaves RejectedRules and WarningRules as they were.
            if (template == null || row == null || result.Result == null)
            {
                return;
            }
            // Example: a result at 14:00 with ActiveAnalyticalRunHours 24 looks back to 14:00 the
            // day before; both ends of the window are inclusive below.
            var from = result.ResultDate.AddHours(-template.ActiveAnalyticalRunHours);
            // Newest first, with ties on ResultDate broken by CreationTime, because IsViolated
            // reads scores[0], scores[1] and so on as the latest results.
            var earlier = await DbContext.QCResults
                .Where(x => x.QCConfigurationId == configuration.Id && x.InstrumentId == result.InstrumentId && x.Result != null
                    && x.ResultDate >= from && x.ResultDate <= result.ResultDate)
                .OrderByDescending(x => x.ResultDate).ThenByDescending(x => x.CreationTime).Select(x => x.Result.Value).ToListAsync().ConfigureAwait(false);
            // The new result goes first. Example: mean 100, SD 5 and result 112 give 2.4. An SD of
            // zero gives infinite or NaN scores.
            var scores = earlier.Prepend(result.Result.Value).Select(x => (x - row.AssignedMean) / row.AssignedSD).ToList();
            // Rule ids outside RuleEnum match no case in IsViolated and count as not violated.
            // Ordering by id keeps the stored names in rule order.
            var violated = template.QCSettingsTemplateRules.Where(x => x.RuleStatus != RuleStatusEnum.Inactive && IsViolated((RuleEnum)x.QCRuleId, scores))
                .OrderBy(x => x.QCRuleId).ToList();
            // With nothing violated, string.Join gives an empty string, which the troubleshooting
            // lookup treats as not rejected. Nothing is saved here, so the caller must persist the
            // result.
            result.RejectedRules = string.Join(", ", violated.Where(x => x.RuleStatus == RuleStatusEnum.Rejection).Select(x => L[$"RuleEnum:{x.QCRuleId}"].Value));
            result.WarningRules = string.Join(", ", violated.Where(x => x.RuleStatus == RuleStatusEnum.Warning).Select(x => L[$"RuleEnum:{x.QCRuleId}"].Value));
        }

        /// <summary>
        /// Scores are the results' distances from the mean in SDs, the newest first.
        /// </summary>
        public static bool IsViolated(RuleEnum rule, IReadOnlyList<double> scores)
        {
            // True only with at least count scores whose newest count all lie strictly above
            // +limit, or all strictly below -limit. Example: Rule2_2s is violated by [2.3, 2.1,
            // -0.5] but not by [2.3, 2.0]. Rule10x uses limit 0, so a score of exactly 0 breaks
            // the run.
            bool SameSide(int count, double limit) => scores.Count >= count
                && (scores.Take(count).All(x => x > limit) || scores.Take(count).All(x => x < -limit));
            // Rule1_2s and Rule1_3s read scores[0] without a count check, which holds because
            // EvaluateAsync always supplies the new result. RuleR_4s needs the newest two scores
            // beyond 2 SD on opposite sides, for example [2.5, -2.2].
            return rule switch
            {
                RuleEnum.Rule1_2s => Math.Abs(scores[0]) > 2,
                RuleEnum.Rule1_3s => Math.Abs(scores[0]) > 3,
                RuleEnum.Rule2_2s => SameSide(2, 2),
                RuleEnum.RuleR_4s => scores.Count >= 2 && Math.Abs(scores[0]) > 2 && Math.Abs(scores[1]) > 2 && Math.Sign(scores[0]) != Math.Sign(scores[1]),
                RuleEnum.Rule4_1s => SameSide(4, 1),
                RuleEnum.Rule10x => SameSide(10, 0),
                _ => false
            };
        }

        /// <summary>
        /// The oldest rejected result of the lab location that has no troubleshooting note, or null.
        /// </summary>
        public async Task<qcTroubleshootingNoteDTO> GetFailedQCResultForTroubleshooting(int labLocationId)
        {
            // Rejected means a non-empty RejectedRules, and a null or empty note counts as no
            // note. The oldest result by ResultDate, then CreationTime, is returned first.
            var result = await DbContext.QCResults
                .Include(x => x.QCConfiguration).ThenInclude(x => x.QCInfo).ThenInclude(x => x.QCLevel)
                .Where(x => x.LabLocationId == labLocationId && x.RejectedRules != null && x.RejectedRules != ""
                    && (x.TroubleshootingNote == null || x.TroubleshootingNote == ""))
                .OrderBy(x => x.ResultDate).ThenBy(x => x.CreationTime).FirstOrDefaultAsync().ConfigureAwait(false);
            if (result == null)
            {
                return null;
            }
            // The full test and instrument name lists are fetched from Glab on every call; an id
            // missing from them gives a null name.
            var test = await GlabDDLResultDto.NamesAsync(GlabProxy.GetTestsAsync()).ConfigureAwait(false);
            var instrument = await GlabDDLResultDto.NamesAsync(GlabProxy.GetInstrumentsAsync()).ConfigureAwait(false);
            return new qcTroubleshootingNoteDTO
            {
                Id = result.Id,
                ResultDate = result.ResultDate,
                Result = result.Result,
                RejectedRules = result.RejectedRules,
                WarningRules = result.WarningRules,
                QCConfiguration = new qcTroubleshootingConfigurationDTO { QCInfo = QCInfoAppService.MapToDto(result.QCConfiguration.QCInfo) },
                QcResult = new qcTroubleshootingResultDTO
                {
                    TestResult = new qcTestResultDTO
                    {
                        Test = new qcNameDTO { Name = test.GetValueOrDefault(result.TestId) },
                        Device = new qcNameDTO { Name = instrument.GetValueOrDefault(result.InstrumentId) }
                    }
                }
            };
        }
    }
}
