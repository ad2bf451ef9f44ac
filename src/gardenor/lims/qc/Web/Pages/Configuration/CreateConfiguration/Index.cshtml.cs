using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.RazorPages;
using Microsoft.AspNetCore.Mvc.Rendering;

namespace gardenor.lims.qc.Web.Pages.Configuration.CreateConfiguration
{
    public partial class IndexModel : qcPageModel
    {
        public string ConfigurationCode { get; set; }

 }
}
