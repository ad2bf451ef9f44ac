/*
 * Razor page model for a modal that creates a QC result. GET fills the test and instrument
 * drop-downs from the proxy's JSON. A second GET handler returns the configurations for a chosen
 * test and instrument pair. POST saves the result under the page's LabLocationId and returns a
 * JSON summary of any rejected or warning rules.
 */
using gardenor.lims.qc.GlabProxy;
using gardenor.lims.qc.QC.DDLsResult;
using gardenor.lims.qc.Results;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.Rendering;
using Newtonsoft.Json;

namespace gardenor.lims.qc.Web.Pages.Result.CreateModal
{
    [Authorize("qc.Result")]
    public class IndexModel : qcPageModel
    {
        private readonly IConfiguredGlabProxy GlabProxyConfigured;
        private readonly IQCResultAppService QCResultAppService;

        [BindProperty]
        public CreateQCResultDto Result { get; set; }
        public List<SelectListItem> TestSelectList { get; set; } = new List<SelectListItem>();
        public List<SelectListItem> InstrumentSelectList { get; set; } = new List<SelectListItem>();

        public IndexModel(IConfiguredGlabProxy glabProxyConfigured, IQCResultAppService qcResultAppService)
        {
            GlabProxyConfigured = glabProxyConfigured;
            QCResultAppService = qcResultAppService;
        }

        /// <summary>
        /// OnPostAsync also calls this after failed validation; there `??=` keeps the posted Result
        /// and only refills the lists.
        /// </summary>
        public async Task OnGetAsync()
        {
            // The view writes its date text only for a non-null ResultDate.
            Result ??= new CreateQCResultDto { ResultDate = DateTime.Now };
            // Each Data entry's Value becomes the option text and its Key the option value, e.g.
            // key 5 with value "X" gives the option text "X" and the value "5".
            var tests = JsonConvert.DeserializeObject<GlabDDLResultDto>(await GlabProxyConfigured.GetTestsAsync().ConfigureAwait(false)).Data;
            TestSelectList = tests.Select(x => new SelectListItem(x.Value, x.Key.ToString())).ToList();
            var instruments = JsonConvert.DeserializeObject<GlabDDLResultDto>(await GlabProxyConfigured.GetInstrumentsAsync().ConfigureAwait(false)).Data;
            InstrumentSelectList = instruments.Select(x => new SelectListItem(x.Value, x.Key.ToString())).ToList();
        }

        /// <summary>
        /// Razor Pages picks this handler through handler=Levels and binds testId and instrumentId
        /// from the request.
        /// </summary>
        public async Task<IActionResult> OnGetLevelsAsync(int testId, int instrumentId)
        {
            return new JsonResult(await QCResultAppService.GetConfigurationsAsync(testId, instrumentId).ConfigureAwait(false));
        }

        public async Task<IActionResult> OnPostAsync()
        {
            if (!ModelState.IsValid)
            {
                // Select lists are not posted back, so they must be rebuilt before the page is
                // shown again.
                await OnGetAsync().ConfigureAwait(false);
                return Page();
            }
            var saved = await QCResultAppService.CreateAsync(Result, LabLocationId).ConfigureAwait(false);
            // Null or empty rule texts are dropped, so only "RejectedLabel: R1" and "WarningLabel:
            // W2" style entries remain.
            var rules = new[] { (L["Review:RejectedRules"], saved.RejectedRules), (L["Review:WarningRules"], saved.WarningRules) }
                .Where(x => !string.IsNullOrEmpty(x.Item2)).Select(x => $"{x.Item1}: {x.Item2}");
            // A 200 response is returned even when rules were rejected; the client reads success
            // and the rule fields.
            return new OkObjectResult(new
            {
                showModal = false,
                success = true,
                message = rules.Any() ? string.Join("; ", rules) : L["Result:Accepted"].Value,
                id = saved.Id,
                rejectedRules = saved.RejectedRules,
                warningRules = saved.WarningRules
            });
        }
    }
}
