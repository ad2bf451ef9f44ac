/*
 * Razor page that loads the current lab location's failed QC result for troubleshooting and saves
 * a note posted back for it; POST answers with a success object, not a rendered page.
 */
using System;
using System.Threading.Tasks;
using gardenor.lims.qc.Localization;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.RazorPages;
using Microsoft.Extensions.Localization;
using gardenor.lims.qc.Review;
using gardenor.lims.qc.Domain.Shared.Review;
using gardenor.lims.qc.Reviews;

namespace gardenor.lims.qc.Web.Pages.Review.Troubleshooting
{
    [Authorize("qc.Review")]
    public class IndexModel : qcPageModel
    {        
        private readonly IReviewAppService _reviewAppService;
        public string Test { get; set; }
        public string Instrument { get; set; }
        /// <summary>
        /// Bound from the form on POST only, so the posted fields must carry Id and
        /// TroubleshootingNote.
        /// </summary>
        [BindProperty]
        public qcTroubleshootingNoteDTO Result { get; set; }
        /// <summary>
        /// A new Guid is made for each page-model instance, so each request gets a different
        /// ChartId.
        /// </summary>
        public Guid? ChartId { get; set; } = Guid.NewGuid();

        public IndexModel(IReviewAppService reviewAppService)
        {
            _reviewAppService = reviewAppService;
        }

        public async Task OnGetAsync()
        {
            this.Result = await controlRuleManager.GetFailedQCResultForTroubleshooting(this.LabLocationId);
            // If no failed result is returned, Test and Instrument stay null.
            this.Test = this.Result?.QcResult.TestResult.Test.Name;
            this.Instrument = this.Result?.QcResult.TestResult.Device.Name;
        }

        public async Task<IActionResult> OnPostAsync()
        {
            await _reviewAppService.AddTroubleshootingNoteAsync(Result.Id, Result.TroubleshootingNote).ConfigureAwait(false);
            // The message is localized through L at response time.
            return new OkObjectResult(new { showModal = false, success = true, message = L["Review:TroubleshootingNoteSaved"].Value, id = Result.Id });
        }
    }
}
