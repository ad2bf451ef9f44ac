/*
 * Loads an existing QC configuration into an edit form and saves the changes, requiring the
 * qc.Configuration.Edit permission. OnGetAsync first fetches the configuration DTO by Id and fills
 * the department, test and instrument lists from proxy JSON. It then loads the QC info linked by
 * ConfigurationDto.QCInfoId and uses that record's LabDepartmentId to fetch lot numbers. Finally
 * it lists templates, preselecting the configuration's own template. These steps are ordered: QC
 * info needs the DTO, and lot numbers need the QC info. OnPostAsync sends the bound DTO and Id to
 * UpdateAsync and then redirects to the list.
 */
using gardenor.lims.qc.GlabProxy;
using gardenor.lims.qc.QC.Configuration;
using gardenor.lims.qc.QC.SettingsTemplate;
using gardenor.lims.qc.QC.Info;

using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.RazorPages;
using Microsoft.AspNetCore.Mvc.Rendering;

using Newtonsoft.Json;

using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Volo.Abp.Application.Dtos;
using DDLsResult = gardenor.lims.qc.QC.DDLsResult;

namespace gardenor.lims.qc.Web.Pages.Configuration.EditConfiguration
{
    [Authorize("qc.Configuration.Edit")]
    public class IndexModel : PageModel
    {
        /// <summary>
        /// SupportsGet lets Id bind from the route or query on GET as well as on POST, so both
        /// handlers see the same identifier.
        /// </summary>
        [BindProperty(SupportsGet = true)]
        public Guid Id { get; set; }

        /// <summary>
        /// On GET this is filled from the service; on POST the form fields bind into it, replacing
        /// that value.
        /// </summary>
        [BindProperty]
        public CreateUpdateQCConfigurationDto ConfigurationDto { get; set; }
        
        /// <summary>
        /// QCInfo is not bound, so on POST it is null; only the GET render uses it.
        /// </summary>
        public QCInfoDto QCInfo { get; set; }
        private JsonSerializerSettings settings = new JsonSerializerSettings
        {
            StringEscapeHandling = StringEscapeHandling.EscapeHtml
        };
        /// <summary>
        /// None of these lists are bound, so after POST they are empty; the POST handler redirects
        /// instead of re-rendering the page.
        /// </summary>
        public List<SelectListItem> LabDepartments { get; set; } = new List<SelectListItem>();

        public List<SelectListItem> QCLotNumbers { get; set; } = new List<SelectListItem>();


        public List<SelectListItem> Tests { get; set; } = new List<SelectListItem>();


        public List<SelectListItem> SettingTemplates { get; set; } = new List<SelectListItem>();
        public List<SelectListItem> Instruments { get; set; } = new List<SelectListItem>();


        private IConfiguredGlabProxy ConfiguredGlabProxy;
        private readonly IQCInfoAppService QCInfoAppService;
        private readonly IQCConfigurationAppService QCConfigurationAppService;
        private IQCSettingsTemplateAppService SettingsTemplateAppService;

        public IndexModel(
            IConfiguredGlabProxy configuredGlabProxy,
                IQCInfoAppService qCInfoAppService,
                IQCConfigurationAppService qCConfigurationAppService,
             IQCSettingsTemplateAppService settingsTemplateAppService

        )
        {
            ConfiguredGlabProxy = configuredGlabProxy;
            QCInfoAppService = qCInfoAppService;
            QCConfigurationAppService = qCConfigurationAppService;
            SettingsTemplateAppService = settingsTemplateAppService;
        }


        public async Task OnGetAsync()
        {
            // This must run before the QCInfo lookup further down, which reads QCInfoId from this
            // DTO.
            ConfigurationDto = await QCConfigurationAppService.GetConfigurationForUpdateAsync(Id).ConfigureAwait(false);

            var departmentResult = await ConfiguredGlabProxy.GetLabDepartmentsAsync().ConfigureAwait(false);

            var departmentData = JsonConvert.DeserializeObject<DDLsResult.GlabDDLResultDto>(departmentResult, settings).Data;
            LabDepartments = departmentData.Select(x => new SelectListItem { Text = x.Value, Value = x.Key.ToString() }).ToList();
            var testsResult = await ConfiguredGlabProxy.GetTestsAsync().ConfigureAwait(false);
            var testsData = JsonConvert.DeserializeObject<DDLsResult.GlabDDLResultDto>(testsResult, settings).Data;
            Tests = testsData.Select(x => new SelectListItem { Text = x.Value, Value = x.Key.ToString() }).ToList();
            var instrumentsResult = await ConfiguredGlabProxy.GetInstrumentsAsync().ConfigureAwait(false);
            var instrumentsData = JsonConvert.DeserializeObject<DDLsResult.GlabDDLResultDto>(instrumentsResult, settings).Data;
            Instruments = instrumentsData.Select(x => new SelectListItem { Text = x.Value, Value = x.Key.ToString() }).ToList();

            // The view reads QCInfo.Id, Name and QCLotNumber directly, so a null QCInfo would fail
            // during rendering despite the disabled checks in the markup.
            QCInfo = await QCInfoAppService.GetAsync(ConfigurationDto.QCInfoId).ConfigureAwait(false);
            // Lot numbers are scoped to the department of the linked QC info, not to the
            // department chosen on the form.
            var QCLotNumberResults = await QCInfoAppService.GetQcLotNumbersByLabDepertmentIdAsync(QCInfo.LabDepartmentId).ConfigureAwait(false);
            // Lot numbers are plain strings, so each one serves as both the option value and the
            // label.
            QCLotNumbers = QCLotNumberResults.Select(x => new SelectListItem { Text = x, Value = x }).ToList();

            var settingsTemplate = await SettingsTemplateAppService.GetListAsync(new QCSettingsTemplateGetListInput { MaxResultCount = 1_000 }).ConfigureAwait(false);
            // Example: if the configuration stores template id A, only the item whose Id equals A
            // is marked selected, overriding the default flag used on the create page.
            SettingTemplates = settingsTemplate.Items.Select(x => new SelectListItem { Text = x.Name, Value = x.Id.ToString(), Selected = ConfigurationDto.QCSettingsTemplateId == x.Id }).ToList();

        }

        /// <summary>
        /// Stores name, test, template and the instrument rows, then returns to the list.
        /// </summary>
        public async Task<IActionResult> OnPostAsync()
        {
            // The update takes the Id from binding, not from the DTO, so the record to change is
            // the one named in the request.
            await QCConfigurationAppService.UpdateAsync(Id, ConfigurationDto).ConfigureAwait(false);
            // After the redirect, refreshing the browser repeats a GET of the list instead of
            // repeating the update.
            return RedirectToPage("/Configuration/Index");
        }
    }
}
