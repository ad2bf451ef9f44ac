/*
 * Backs a page for editing a QC settings template. OnGet loads a template through the settings
 * service and flattens its non-inactive rules into a comma-separated string of codes.
 * OnPostUpdateAsync passes the posted view model to the same service and answers with 204 No
 * Content. A custom validation attribute requires that string to hold at least one code above 5.
 */
#nullable disable
using System;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.RazorPages;
using gardenor.lims.qc.QC.SettingsTemplate;
using gardenor.lims.qc.Settings;
using Volo.Abp.Application.Dtos;


namespace gardenor.lims.qc.Web.Pages.Settings.CreateSettingsTemplate
{
    /// <summary>
    /// Access to the page requires the "qc.SettingsTemplate" authorization policy.
    /// </summary>
    [Authorize("qc.SettingsTemplate")]
    public class IndexModel : qcPageModel
    {

        public string? Name { get; set; }

        [BindProperty,
            Required, Range(0, 100)]
        public int? ActiveAnalyticalRunHours { get; set; }

        [BindProperty]
        public bool? IsDefault { get; set; }

        [BindProperty]
        public bool? ActiveStatus { get; set; }

        [BindProperty,
            ValidateOneOrMoreIsTrue(ErrorMessage = "Please select at least one value.")]
        public string? Rules { get; set; }
        private readonly IQCSettingsTemplateAppService _settingsService;


        [BindProperty]
        public SettingsTemplateDto SettingsTemplate { get; set; }

        public IndexModel(IQCSettingsTemplateAppService settingsService)
        {
            _settingsService = settingsService;
        }

        /// <summary>
        /// Without an id, SettingsTemplate stays null and the page renders with no loaded template.
        /// </summary>
        public async Task OnGet(Guid? id)
        {
            if (id.HasValue)
            {
                var template = await _settingsService.GetAsync(id.Value).ConfigureAwait(false);
                // Each rule is encoded as QCRuleId * 10 + its status value; for example, rule 3
                // with a status value of 2 becomes 32.
                SettingsTemplate = new SettingsTemplateDto
                {
                    Id = template.Id,
                    Name = template.Name,
                    ActiveAnalyticalRunHours = template.ActiveAnalyticalRunHours,
                    IsDefault = template.IsDefault,
                    ActiveStatus = template.ActiveStatus,
                    Rules = string.Join(",", template.QCSettingsTemplateRules.Where(x => x.RuleStatus != RuleStatusEnum.Inactive).Select(x => x.QCRuleId * 10 + (int)x.RuleStatus))
                };
            }
        }
        /// <summary>
        /// The update is built from the bound viewModel parameter, not from this page's own bound
        /// properties.
        /// </summary>
        public async Task<IActionResult> OnPostUpdateAsync(CreateSettingsTemplateViewModel viewModel)
        {

            await _settingsService.UpdateSettingsTemplate(new SettingsTemplateDto
            {
                Id = viewModel.Id,
                Name = viewModel.Name,
                ActiveAnalyticalRunHours = viewModel.ActiveAnalyticalRunHours,
                IsDefault = viewModel.IsDefault,
                ActiveStatus = viewModel.ActiveStatus,
                Rules = viewModel.Rules,
            });

            return NoContent();

        }

    }

    [AttributeUsage(AttributeTargets.Property)]
    public class ValidateOneOrMoreIsTrueAttribute : ValidationAttribute
    {
        /// <summary>
        /// A null value counts as valid, so the attribute alone does not make Rules required.
        /// </summary>
        public override bool IsValid(object? value)
        {
            var rules = value as string;
            if (value == null)
                return true;


            // The string is split on commas and each part is parsed as an integer.
            var selectedValues = rules.Split(',').Select(Int32.Parse).ToList();  //split the rules value by comma
            if (selectedValues.Count <= 0)
            {
                return true;
            }


            // Validate if minimum value is selected else invalidate
            return selectedValues.Any(x => x > 5);
        }
    }

}
