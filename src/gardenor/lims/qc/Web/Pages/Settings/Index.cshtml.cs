/*
 * Razor page model that lists settings templates one page at a time and offers post handlers to
 * mark a template as default or delete it. OnGetAsync reads the page size from configuration and
 * fetches that slice from the app service. It then works out the total and current page numbers
 * and calls ManagePagesDisplay, which picks the range of page links shown in StartPage and
 * EndPage. CurrentPage must be set before ManagePagesDisplay runs, because that method reads it.
 */
using System.Threading.Tasks;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.Localization;
using Microsoft.AspNetCore.Mvc.RazorPages;
using Microsoft.AspNetCore.Routing;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Options;
using gardenor.lims.qc.Localization;
using gardenor.lims.qc.QC.SettingsTemplate;
using gardenor.lims.qc.Utility;
using System;
using System.Linq;
using Volo.Abp.Application.Dtos;

namespace gardenor.lims.qc.Web.Pages.Settings
{
    [Authorize("qc.SettingsTemplate")]
    public class IndexModel : qcPageModel
    {
        private readonly IQCSettingsTemplateAppService _settingsTemplateAppService;
        private readonly Microsoft.Extensions.Configuration.IConfiguration _configuration;
        public PagerModel PagerModel;
        public int? StartPage;
        public int? EndPage;
        public int? CurrentPage;
        public int? TotalPages;

        public PagedResultDto<QCSettingsTemplateDto> Templates = new PagedResultDto<QCSettingsTemplateDto>();
        public IndexModel(IQCSettingsTemplateAppService settingsTemplateAppService, Microsoft.Extensions.Configuration.IConfiguration configuration)
        {
            _settingsTemplateAppService = settingsTemplateAppService;
            _configuration = configuration;
        }
        public async Task OnGetAsync(int currentPage = 1)
        {
            var filter = new QCSettingsTemplateGetListInput();

            // The page size comes from configuration, under a key built from the localization
            // source name.
            filter.MaxResultCount = Convert.ToInt32(_configuration[$"{qcConsts.LocalizationSourceName}:qc_Settings_ResultCount"]);
            // Skips every row on earlier pages: page 3 with a page size of 10 skips 20 rows.
            filter.SkipCount = (currentPage - 1) * filter.MaxResultCount;
            Templates = await _settingsTemplateAppService.GetListAsync(filter);

            // Rounds up so a partly filled last page still counts: 23 templates at 10 per page
            // give 3 pages, and no templates give 0.
            TotalPages = (int)Math.Ceiling((decimal)Templates.TotalCount / filter.MaxResultCount);

            // Recovers the page number from the skip: a skip of 20 at 10 per page gives page 3.
            this.CurrentPage = filter.SkipCount == 0 ? 1 : (filter.SkipCount / filter.MaxResultCount + 1);

            ManagePagesDisplay((int)TotalPages);
        }

        public async Task<IActionResult> OnPostMarkAsDefaultAsync(Guid id)
        {
            // Both post handlers return 204 No Content with no body, so the page content is not
            // re-rendered by these responses.
            await _settingsTemplateAppService.MarkAsDefaultAsync(id).ConfigureAwait(false);
            return NoContent();
        }

        public async Task<IActionResult> OnPostDeleteAsync(Guid id)
        {
            await _settingsTemplateAppService.DeleteAsync(id).ConfigureAwait(false);
            return NoContent();
        }


        /// <summary>
        /// Picks a window of page links around CurrentPage. On the first page it shows up to five
        /// links: 1..5, or 1..totalPages when there are fewer than five pages. On or past the last
        /// page it shows the last five pages, or all of them.
        /// </summary>
        private void ManagePagesDisplay(int totalPages)
        {
            int firstPage;
            int lastPage;
            //if current page is 1 or 0 then start from 1
            if (CurrentPage <= 1)
            {
                firstPage = 1;
                //if total pages are greater or equal to 5 then show last page = 5
                if (totalPages >= 5) lastPage = 5;
                //if total pages are less than 5 then show last page = total pages
                else lastPage = totalPages;
            }
            else if (CurrentPage == totalPages)
            {
                //if total pages are greater or equal to 5 then start from total pages-4
                if (totalPages >= 5) firstPage = totalPages - 4;
                //if total pages are less than 5 then show first page = 1
                else firstPage = 1;
                lastPage = totalPages;
            }
            else if (CurrentPage > totalPages)
            {
                //if total pages are greater or equal to 5 then start from total pages-4
                if (totalPages >= 5) firstPage = totalPages - 4;
                //if total pages are less than 5 then show first page = 1
                else firstPage = 1;
                lastPage = totalPages;
            }
            else
            {
                // With at least two pages after the current one, the window runs from one before
                // to two after: page 4 of 10 shows 3..6.
                if ((totalPages - CurrentPage) >= 2)
                {
                    firstPage = CurrentPage.Value - 1;
                    lastPage = CurrentPage.Value + 2;
                }
                else
                {
                    // Near the end the window stops at the last page: page 9 of 10 shows 7..10,
                    // and page 3 of 4 shows 2..4.
                    if (totalPages >= 5)
                    {
                        firstPage = CurrentPage.Value - 2;
                    }
                    else
                    {
                        firstPage = CurrentPage.Value - 1;
                    }
                    lastPage = totalPages;
                }
            }
            //allow only integers greater than zero
            this.StartPage = firstPage >= 1 ? firstPage : 1;
            // When there are no pages, lastPage is 0, so this still yields a single link to page
            // 1.
            this.EndPage = lastPage > 0 ? lastPage : 1;
        }


    }
}
