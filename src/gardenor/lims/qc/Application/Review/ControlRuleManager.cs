using gardenor.lims.qc.Domain.Shared.Review;
using gardenor.lims.qc.EntityFrameworkCore;
using gardenor.lims.qc.EnumDto;
using gardenor.lims.qc.GlabProxy;
using gardenor.lims.qc.QC.DDLsResult;
using gardenor.lims.qc.QC.Info;
using Microsoft.EntityFrameworkCore;
using Newtonsoft.Json;

namespace gardenor.lims.qc.Review
{
    /// <summary>
    /// Checks QC results against the Westgard rules of their configuration's settings template.
    /// </summary>
    public class ControlRuleManager
    {
        private readonly qcDbContext DbContext;
        private readonly IConfiguredGlabProxy GlabProxy;

        public ControlRuleManager(qcDbContext dbContext, IConfiguredGlabProxy glabProxy)
        {
            DbContext = dbContext;
            GlabProxy = glabProxy;
        }

        /// <summary>
        /// The oldest rejected result of the lab location that has no troubleshooting note, or null.
        /// </summary>
        public async Task<qcTroubleshootingNoteDTO> GetFailedQCResultForTroubleshooting(int labLocationId)
        {
            var result = await DbContext.QCResults
                .Include(x => x.QCConfiguration).ThenInclude(x => x.QCInfo).ThenInclude(x => x.QCLevel)
                .Where(x => x.LabLocationId == labLocationId && x.RejectedRules != null && x.RejectedRules != ""
                    && (x.TroubleshootingNote == null || x.TroubleshootingNote == ""))
                .OrderBy(x => x.ResultDate).FirstOrDefaultAsync().ConfigureAwait(false);
            if (result == null)
            {
                return null;
            }
            var tests = JsonConvert.DeserializeObject<GlabDDLResultDto>(await GlabProxy.GetTestsAsync().ConfigureAwait(false)).Data;
            var instruments = JsonConvert.DeserializeObject<GlabDDLResultDto>(await GlabProxy.GetInstrumentsAsync().ConfigureAwait(false)).Data;
            var info = result.QCConfiguration.QCInfo;
            return new qcTroubleshootingNoteDTO
            {
                Id = result.Id,
                ResultDate = result.ResultDate,
                Result = result.Result,
                RejectedRules = result.RejectedRules,
                WarningRules = result.WarningRules,
                QCConfiguration = new qcTroubleshootingConfigurationDTO
                {
                    QCInfo = new QCInfoDto
                    {
                        Id = info.Id,
                        Name = info.Name,
                        QCLotNumber = info.QCLotNumber,
                        QCLevel = new QCLevelEnumDto { Id = info.QCLevel.Id, Name = info.QCLevel.Name, QCResultTypeId = info.QCLevel.QCResultTypeId }
                    }
                },
                QcResult = new qcTroubleshootingResultDTO
                {
                    TestResult = new qcTestResultDTO
                    {
                        Test = new qcNameDTO { Name = tests.FirstOrDefault(x => x.Key == result.TestId).Value },
                        Device = new qcNameDTO { Name = instruments.FirstOrDefault(x => x.Key == result.InstrumentId).Value }
                    }
                }
            };
        }
    }
}
