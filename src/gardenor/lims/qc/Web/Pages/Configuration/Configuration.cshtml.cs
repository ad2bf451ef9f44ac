/*
 * Prepares the QC configuration page by loading everything it needs in one GET pass, one call
 * after another. Tests and instruments come as JSON from the GLAB proxy. Each is deserialized into
 * a GlabDDLResultDto, and its Data key/value pairs become dropdown options. Those pairs are also
 * re-serialized into a JSON string property. QC lot numbers, settings templates and the existing
 * configurations come from the application services.
 */
using gardenor.lims.qc.GlabProxy;
using gardenor.lims.qc.QC.Configuration;
using gardenor.lims.qc.QC.DDLsResult;
using gardenor.lims.qc.QC.Info;
using gardenor.lims.qc.QC.SettingsTemplate;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.Rendering;
using Newtonsoft.Json;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Volo.Abp.Application.Dtos;


namespace gardenor.lims.qc.Web.Pages.Configuration
{
    /// <summary>
    /// Only users granted the qc.Configuration policy can open the page.
    /// </summary>
    [Authorize("qc.Configuration")]
    public class IndexModel : qcPageModel
    {
        IConfiguredGlabProxy ConfiguredGlabProxy;
        readonly IQCInfoAppService QCInfoAppService;
        IQCSettingsTemplateAppService SettingsTemplateAppService;
        readonly IQCConfigurationAppService QCConfigurationAppService;
        public List<QCConfigurationDto> Configurations { get; set; }
        [BindProperty]
        public string TestsJson { get; set; }
        [BindProperty]
        public string InstrumentsJson { get; set; }
        private JsonSerializerSettings settings = new JsonSerializerSettings { StringEscapeHandling = StringEscapeHandling.EscapeHtml };
        [BindProperty]
        public List<SelectListItem> Tests { get; set; } = new List<SelectListItem>();
        [BindProperty]
        public List<SelectListItem> QCLotNumbers { get; set; } = new List<SelectListItem>();
        [BindProperty]
        public List<SelectListItem> Instruments { get; set; } = new List<SelectListItem>();
        public List<SelectListItem> SettingTemplates { get; set; } = new List<SelectListItem>();
        public IndexModel(IConfiguredGlabProxy configuredGlabProxy, IQCInfoAppService qCInfoAppService, IQCSettingsTemplateAppService settingsTemplateAppService, IQCConfigurationAppService qCConfigurationAppService)
        {
            ConfiguredGlabProxy = configuredGlabProxy;
            QCInfoAppService = qCInfoAppService;
            SettingsTemplateAppService = settingsTemplateAppService;
            QCConfigurationAppService = qCConfigurationAppService;
        }
        public async Task OnGetAsync()
        {
            string testsResult = await ConfiguredGlabProxy.GetTestsAsync().ConfigureAwait(false);
            // Data is a list of int/string pairs. A pair (12, "CBC") becomes an option with Text
            // "CBC" and Value "12". A null response body deserializes to null, and reading Data
            // then throws.
            var Testslist = JsonConvert.DeserializeObject<GlabDDLResultDto>(testsResult, settings).Data;
            Tests = Testslist.Select(x => new SelectListItem
            {
                Text = x.Value,
                Value = x.Key.ToString()
            }).ToList();
            // Serializes the raw pair list, not the SelectListItems, so the JSON is an array of
            // {"Key":..,"Value":..} objects.
            TestsJson = JsonConvert.SerializeObject(Testslist, settings);

            // The input is left at its defaults, so paging follows those defaults. Each lot number
            // is both text and value, so two records with the same lot number give two identical
            // options.
            var QCInfoList = await QCInfoAppService.GetListAsync(new QCInfoGetListInput()).ConfigureAwait(false);
            QCLotNumbers = QCInfoList.Items.Select(x => new SelectListItem { Text = x.QCLotNumber, Value = x.QCLotNumber }).ToList();

            string instrumentsResult = await ConfiguredGlabProxy.GetInstrumentsAsync().ConfigureAwait(false);
            var Instrumentslist = JsonConvert.DeserializeObject<GlabDDLResultDto>(instrumentsResult, settings).Data;
            Instruments = Instrumentslist.Select(x => new SelectListItem
            {
                Text = x.Value,
                Value = x.Key.ToString()
            }).ToList();
            InstrumentsJson = JsonConvert.SerializeObject(Instrumentslist, settings);

            // At most 1000 templates are requested, so any beyond that are not offered. The
            // template Id becomes the option value.
            PagedResultDto<QCSettingsTemplateDto> templates = await SettingsTemplateAppService.GetListAsync(new QCSettingsTemplateGetListInput() { MaxResultCount = 1000 }).ConfigureAwait(false);
            SettingTemplates = templates.Items.Select(x => new SelectListItem()
            {
                Text = x.Name,
                Value = x.Id.ToString()
            }).ToList();
            // Loaded last and only read by the view; it does not affect the dropdowns above.
            Configurations = await QCConfigurationAppService.GetListAsync().ConfigureAwait(false);

        }
    }
}
