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

        [BindProperty]
        public CreateQCResultDto Result { get; set; }
        public List<SelectListItem> TestSelectList { get; set; } = new List<SelectListItem>();
        public List<SelectListItem> InstrumentSelectList { get; set; } = new List<SelectListItem>();

        public IndexModel(IConfiguredGlabProxy glabProxyConfigured)
        {
            GlabProxyConfigured = glabProxyConfigured;
        }

        public async Task OnGetAsync()
        {
            var tests = JsonConvert.DeserializeObject<GlabDDLResultDto>(await GlabProxyConfigured.GetTestsAsync().ConfigureAwait(false)).Data;
            TestSelectList = tests.Select(x => new SelectListItem(x.Value, x.Key.ToString())).ToList();
            var instruments = JsonConvert.DeserializeObject<GlabDDLResultDto>(await GlabProxyConfigured.GetInstrumentsAsync().ConfigureAwait(false)).Data;
            InstrumentSelectList = instruments.Select(x => new SelectListItem(x.Value, x.Key.ToString())).ToList();
        }
    }
}
