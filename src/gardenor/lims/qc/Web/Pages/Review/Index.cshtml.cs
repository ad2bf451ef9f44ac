/*
 * Serves a Razor page for reviewing quality-control results. On GET it builds dropdown lists for
 * lots, instruments, tests and the three control levels from two application services, and sets a
 * flag from a failed-result lookup. On POST it hands the bound filter values to the review service
 * and returns the matching results as JSON, so the page's script must post fields named like the
 * bound properties.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using gardenor.lims.qc.HelperSchedulings;
using gardenor.lims.qc.Localization;
using gardenor.lims.qc.Reviews;
using gardenor.lims.qc.Shared;
using gardenor.lims.qc.Web.Pages.Shared;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.Rendering;
using Microsoft.Extensions.Localization;
using Volo.Abp.Application.Services;
using Volo.Abp.AspNetCore.Mvc.UI.RazorPages;

namespace gardenor.lims.qc.Web.Pages.Review
{
    /// <summary>
    /// Requests that fail the "qc.Review" policy are refused before either handler runs.
    /// </summary>
    [Authorize("qc.Review")]
    public class IndexModel : QuaModelBase
    {
        private readonly IReviewAppService _reviewAppService;
        private readonly IOrganizationUnitAppService _organizationUnitAppService;

        [BindProperty] public List<SelectListItem> QCLotNumbers { get; set; }
        [BindProperty] public List<SelectListItem> InstrumentSelectList { get; set; }
        [BindProperty] public List<SelectListItem> TestSelectList { get; set; }
        [BindProperty] public List<SelectListItem> LevelSelectList { get; set; }
        [BindProperty] public List<SelectListItem> ReagentLotSelectList { get; set; }
        /// <summary>
        /// These filter values are read only by OnPostAsync; nulls and empty lists are passed on to
        /// GetResultsAsync unchanged.
        /// </summary>
        [BindProperty] public int? TestId { get; set; }
        [BindProperty] public int? QCReagentId { get; set; }
        [BindProperty] public List<int> LevelIds { get; set; }
        [BindProperty] public string LotNumber { get; set; }
        [BindProperty] public List<int> InstrumentIds { get; set; }
        [BindProperty] public DateTime? TimeFrom { get; set; }
        [BindProperty] public DateTime? TimeTo { get; set; }
        public bool HasFailedResult { get; set; }

        public IndexModel(IReviewAppService reviewAppService, IOrganizationUnitAppService organizationUnitAppService)
        {
            _reviewAppService = reviewAppService;
            _organizationUnitAppService = organizationUnitAppService;
        }

        public async Task OnGetAsync()
        {
            var lotNumberList = await _reviewAppService.QCGetLots();
            // Each lot string is used as both the shown text and the posted value, so LotNumber
            // receives the lot text itself.
            QCLotNumbers = lotNumberList
                .Select(x => new SelectListItem
                {
                    Text = x,
                    Value = x
                }).ToList();

            // At most LimsConsts.MaxNumberOfInstrumentsDisplayed instruments are requested, so any
            // beyond that limit never appear in the list.
            InstrumentSelectList =
                (await _organizationUnitAppService.GetListAsync(new GetOrganizationUnitInput { MaxResultCount = LimsConsts.MaxNumberOfInstrumentsDisplayed }))
                .Items
                .Select(instrument => new SelectListItem
                {
                    Text = instrument.DisplayName,
                    Value = instrument.Id.ToString()
                }).ToList();

            // The option value is TestDefSiteId, so the posted TestId carries that id rather than
            // the test name.
            TestSelectList = (await _reviewAppService.GetTestsAsync()).Items
                .Select(x => new SelectListItem
                {
                    Text = x.TestName,
                    Value = x.TestDefSiteId.ToString()
                }).ToList();

            LevelSelectList = new List<SelectListItem>
            {
                new()
                {
                    // All three levels start selected, so an untouched filter covers every level.
                    Selected = true,
                    Text = GetLevelName(QCSampleType.Level1),
                    Value = ((int)QCSampleType.Level1).ToString()
                },
                new()
                {
                    Selected = true,
                    Text = GetLevelName(QCSampleType.Level2),
                    Value = ((int)QCSampleType.Level2).ToString()
                },
                new()
                {
                    Selected = true,
                    Text = GetLevelName(QCSampleType.Level3),
                    Value = ((int)QCSampleType.Level3).ToString()
                }
            };
            // HasFailedResult is true whenever the lookup for LabLocationId returns any object,
            // and false only when it returns null.
            HasFailedResult = await controlRuleManager.GetFailedQCResultForTroubleshooting(LabLocationId).ConfigureAwait(false) != null;
        }

        public async Task<IActionResult> OnPostAsync()
        {
            // The handler renders no page; the result is serialized straight into the JSON
            // response.
            return new JsonResult(await _reviewAppService.GetResultsAsync(TimeFrom, TimeTo, InstrumentIds, TestId, LotNumber, LevelIds).ConfigureAwait(false));
        }

        private string GetLevelName(QCSampleType levelType)
        {
            // Any level other than the three listed gets an empty display text.
            return levelType switch
            {
                QCSampleType.Level1 => L["Level1"],
                QCSampleType.Level2 => L["Level2"],
                QCSampleType.Level3 => L["Level3"],
                _ => ""
            };
        }
    }
}
