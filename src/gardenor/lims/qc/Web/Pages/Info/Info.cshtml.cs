/*
 * Builds the QC info list page, optionally narrowed by a lab department from the query string.
 * OnGetAsync loads the GLAB lab departments first, keeping both the raw pairs and the dropdown
 * options. It then lists up to 1000 QC info records, passing the possibly null department Id to
 * the query. Finally, tests and instruments are fetched and turned into options, and their pair
 * lists are re-serialized as HTML-escaped JSON strings.
 */
using gardenor.lims.qc.GlabProxy;
using gardenor.lims.qc.QC.DDLsResult;
using gardenor.lims.qc.SelectTwoDto;
using Microsoft.AspNetCore.Mvc.Rendering;
using Microsoft.AspNetCore.Mvc;
using Newtonsoft.Json;
using System.Collections.Generic;
using gardenor.lims.qc.QC.Level;
using gardenor.lims.qc.QC.Info;
using Microsoft.AspNetCore.Authorization;
using Volo.Abp.Application.Dtos;
using System.Linq;
using System;
using System.Threading.Tasks;

namespace gardenor.lims.qc.Web.Pages.Info
{
    [Authorize("qc.Info")]
    public class IndexModel : qcPageModel
    {
        public IConfiguredGlabProxy GlabProxyConfigured;
        private readonly IQCInfoAppService QCInfoAppService;
        /// <summary>
        /// Nullable and bound on GET, so a request without this parameter leaves it null, and it is
        /// forwarded as-is to the list query.
        /// </summary>
        [BindProperty(SupportsGet = true)]
        public int? LabDepartmentId { get; set; }
        public IReadOnlyList<QCInfoDto> Infos { get; set; }
        /// <summary>
        /// Holds the deserialized department pairs themselves, alongside the option list built from
        /// them.
        /// </summary>
        public List<KeyValuePair<int,string>> LabDepartmentsList { get; set; }
        [BindProperty]
        public string TestsJson { get; set; }
        [BindProperty]
        public string InstrumentsJson { get; set; }

        public List<SelectListItem> LabDepartmentsSelectList { get; set; } = new List<SelectListItem>();
        /// <summary>
        /// Escapes HTML-sensitive characters when writing TestsJson and InstrumentsJson, so the
        /// strings can be placed in markup.
        /// </summary>
        private JsonSerializerSettings settings = new JsonSerializerSettings { StringEscapeHandling = StringEscapeHandling.EscapeHtml };
        [BindProperty]
        public List<SelectListItem> Tests { get; set; } = new List<SelectListItem>();
        [BindProperty]
        public List<SelectListItem> Instruments { get; set; } = new List<SelectListItem>();
        public IndexModel(IConfiguredGlabProxy glabProxyConfigured, IQCInfoAppService qCInfoAppService)
        {
            GlabProxyConfigured = glabProxyConfigured;
            QCInfoAppService = qCInfoAppService;
        }
        public async Task OnGetAsync()
        {
            // Department JSON is deserialized with default settings, unlike the tests and
            // instruments calls below.
            string labDepartmentsResult = await GlabProxyConfigured.GetLabDepartmentsAsync().ConfigureAwait(false);
            LabDepartmentsList = JsonConvert.DeserializeObject<GlabDDLResultDto>(labDepartmentsResult).Data;
            LabDepartmentsSelectList = LabDepartmentsList.Select(x => new SelectListItem(x.Value, x.Key.ToString())).ToList();
            // MaxResultCount 1000 caps the records loaded; any records past that are not shown.
            Infos = (await QCInfoAppService.GetListAsync(new QCInfoGetListInput { LabDepartmentId = LabDepartmentId, MaxResultCount = 1000 }).ConfigureAwait(false)).Items;

            string testsResult = await GlabProxyConfigured.GetTestsAsync().ConfigureAwait(false);
            var Testslist = JsonConvert.DeserializeObject<GlabDDLResultDto>(testsResult, settings).Data;
            Tests = Testslist.Select(x => new SelectListItem
            {
                Text = x.Value,
                Value = x.Key.ToString()
            }).ToList();
            // The JSON holds {"Key","Value"} objects built from the raw pairs, not the option
            // objects.
            TestsJson = JsonConvert.SerializeObject(Testslist, settings);

            string instrumentsResult = await GlabProxyConfigured.GetInstrumentsAsync().ConfigureAwait(false);
            var Instrumentslist = JsonConvert.DeserializeObject<GlabDDLResultDto>(instrumentsResult, settings).Data;
            Instruments = Instrumentslist.Select(x => new SelectListItem
            {
                Text = x.Value,
                Value = x.Key.ToString()
            }).ToList();
            // Same shape as TestsJson, built from the instrument pairs.
            InstrumentsJson = JsonConvert.SerializeObject(Instrumentslist, settings);
        }
    }
}
