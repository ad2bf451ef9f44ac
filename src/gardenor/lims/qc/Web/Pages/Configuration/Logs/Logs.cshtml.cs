using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc.RazorPages;
using Microsoft.AspNetCore.Mvc;
using System;

namespace gardenor.lims.qc.Web.Pages.Configuration.Logs
{
    /// <summary>
    /// Needs qc.Configuration.Logs; the handler does nothing besides binding Id.
    /// </summary>
    [Authorize("qc.Configuration.Logs")]
    public class IndexModel : PageModel
    {
        /// <summary>
        /// Id comes from the query string on GET for the page to use.
        /// </summary>
        [BindProperty(SupportsGet = true)]
        public Guid Id { get; set; }
        public void OnGet()
        {  }
    }
}
