/*
 * Prepares the drop-down data for the form that creates a QC configuration, and requires the
 * qc.Configuration.Create permission. On GET, three proxy calls each return a JSON string. Each
 * string is deserialized into a key/value list and turned into SelectListItems, with the key as
 * the value and the text as the label. Settings templates are then loaded from the app service,
 * and the default template is preselected.
 */
using gardenor.lims.qc.GlabProxy;
using gardenor.lims.qc.QC.Configuration;
using gardenor.lims.qc.QC.Info;
using gardenor.lims.qc.QC.SettingsTemplate;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.Rendering;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Volo.Abp.Application.Dtos;
using DDLsResult = gardenor.lims.qc.QC.DDLsResult;

namespace gardenor.lims.qc.Web.Pages.Configuration.CreateConfiguration
{
    [Authorize("qc.Configuration.Create")]
    public partial class IndexModel : qcPageModel
    {
        [BindProperty]
        public CreateUpdateQCConfigurationDto QCConfigurationDto { get; set; }

        private JsonSerializerSettings settings = new JsonSerializerSettings
        {
            StringEscapeHandling = StringEscapeHandling.EscapeHtml
        };

        /// <summary>
        /// BindProperty without SupportsGet means these lists are bound from form fields only on
        /// POST; on GET they are filled by OnGetAsync.
        /// </summary>
        [BindProperty]
        public List<SelectListItem> LabDepartments { get; set; } = new List<SelectListItem>();
        [BindProperty]
        public List<SelectListItem> QCLotNumbers { get; set; } = new List<SelectListItem>();

        [BindProperty]

        public List<SelectListItem> Tests { get; set; } = new List<SelectListItem>();

        /// <summary>
        /// Unlike the other lists, this one is not bound, so it stays empty on POST unless code
        /// refills it.
        /// </summary>
        public List<SelectListItem> SettingTemplates { get; set; } = new List<SelectListItem>();

        [BindProperty]
        public List<SelectListItem> Instruments { get; set; } = new List<SelectListItem>();
        private IConfiguredGlabProxy ConfiguredGlabProxy;
        private IQCSettingsTemplateAppService SettingsTemplateAppService;
        public IndexModel(IConfiguredGlabProxy configuredGlabProxy, IQCSettingsTemplateAppService settingsTemplateAppService, IQCInfoAppService qCInfoAppService, IQCConfigurationAppService qCConfigurationAppService)
        {
            ConfiguredGlabProxy = configuredGlabProxy;
            SettingsTemplateAppService = settingsTemplateAppService;
            QCInfoAppService = qCInfoAppService;
            QCConfigurationAppService = qCConfigurationAppService;
            // The DTO is created here so that the form renders against a non-null object on the
            // first GET.
            QCConfigurationDto = new CreateUpdateQCConfigurationDto();
        }

        public async Task OnGetAsync()
        {
            var departmentResult = await ConfiguredGlabProxy.GetLabDepartmentsAsync().ConfigureAwait(false);

            // If the payload has no Data, the Select on the next line throws ArgumentNullException
            // and the page fails.
            var departmentData = JsonConvert.DeserializeObject<DDLsResult.GlabDDLResultDto>(departmentResult, settings).Data;
            // Example: an entry with key 5 and value "Hematology" becomes an option with Value "5"
            // and Text "Hematology".
            LabDepartments = departmentData.Select(x => new SelectListItem { Text = x.Value, Value = x.Key.ToString() }).ToList();
            var testsResult = await ConfiguredGlabProxy.GetTestsAsync().ConfigureAwait(false);
            var testsData = JsonConvert.DeserializeObject<DDLsResult.GlabDDLResultDto>(testsResult, settings).Data;
            Tests = testsData.Select(x => new SelectListItem { Text = x.Value, Value = x.Key.ToString() }).ToList();
            var instrumentsResult = await ConfiguredGlabProxy.GetInstrumentsAsync().ConfigureAwait(false);
            var instrumentsData = JsonConvert.DeserializeObject<DDLsResult.GlabDDLResultDto>(instrumentsResult, settings).Data;
            Instruments = instrumentsData.Select(x => new SelectListItem { Text = x.Value, Value = x.Key.ToString() }).ToList();

            // MaxResultCount caps the query at 1,000 templates, so any templates beyond that never
            // appear in the drop-down.
            var settingsTemplate = await SettingsTemplateAppService.GetListAsync(new QCSettingsTemplateGetListInput { MaxResultCount = 1_000 }).ConfigureAwait(false);
            // Selected follows IsDefault, so if several templates are flagged as default, each of
            // them is marked selected.
            SettingTemplates = settingsTemplate.Items.Select(x => new SelectListItem { Text = x.Name, Value = x.Id.ToString(),Selected=x.IsDefault }).ToList();

        }
    }
}
