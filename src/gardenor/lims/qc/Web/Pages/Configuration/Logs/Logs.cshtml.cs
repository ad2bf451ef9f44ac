/*
 * Serves the log page of one QC configuration. OnGetAsync passes the bound Id to the configuration
 * service and exposes the returned entries in Logs for the view.
 */
using gardenor.lims.qc.QC.Configuration;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc.RazorPages;
using Microsoft.AspNetCore.Mvc;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace gardenor.lims.qc.Web.Pages.Configuration.Logs
{
    /// <summary>
    /// Needs qc.Configuration.Logs; lists the log entries of the configuration Id names, newest first.
    /// </summary>
    [Authorize("qc.Configuration.Logs")]
    public class IndexModel : PageModel
    {
        private readonly IQCConfigurationAppService QCConfigurationAppService;
        public List<QCConfigurationLogDto> Logs { get; set; }
        public IndexModel(IQCConfigurationAppService qCConfigurationAppService)
        {
            QCConfigurationAppService = qCConfigurationAppService;
        }
        /// <summary>
        /// SupportsGet is required because bound properties are filled only on POST by default, and
        /// this page is reached by GET.
        /// </summary>
        [BindProperty(SupportsGet = true)]
        public Guid Id { get; set; }
        public async Task OnGetAsync()
        {
            Logs = await QCConfigurationAppService.GetLogsAsync(Id).ConfigureAwait(false);
        }
    }
}
