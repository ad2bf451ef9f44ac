/*
 * Handles the create-QC-info modal: the constructor stores the injected services and starts with
 * an empty Info, and a valid post saves Info through the info service and answers with JSON.
 * Service exceptions become a 400 response, and invalid input re-renders the page instead.
 */
using gardenor.lims.qc.GlabProxy;
using gardenor.lims.qc.QC.Info;
using gardenor.lims.qc.QC.Level;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.Rendering;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Text.Json;
using System.Threading.Tasks;
using Volo.Abp.AspNetCore.Mvc.UI.RazorPages;

namespace gardenor.lims.qc.Web.Pages.Info.CreateModal
{
    public partial class IndexModel : qcPageModel
    {
        private readonly IQCInfoAppService QCInfoAppService;
        private readonly IQCLevelAppService QCLevelAppService;

        public IndexModel(IQCInfoAppService qCInfoAppService, IConfiguredGlabProxy glabProxyConfigured, IQCLevelAppService qCLevelAppService)
        {
            QCInfoAppService = qCInfoAppService;
            QCLevelAppService = qCLevelAppService;
            GlabProxyConfigured = glabProxyConfigured;
            // Info starts as an empty DTO, so it is never null when the page renders or posts.
            Info = new CreateUpdateQCInfoDto();

        }
        public async Task<ActionResult> OnPostAsync()
        {
            if (ModelState.IsValid)
            {
                Guid qcInfoId = Guid.Empty;
                bool saveResult = true;
                try
                {
                    var response = await QCInfoAppService.AddInfoAsync(Info);
                    Console.Write(response.Success);
                    saveResult = response.Success;
                    qcInfoId = response.Id;
                    
                    // TempData carries the banner to the next rendered page, while saveResult
                    // picks the JSON success flag and message.
                    if (response.Success)
                        TempData["success"] = "QC Info added successfully!";
                    else
                        TempData["error"] = "No Test added, please add a test.";

                }
                catch (Exception ex)
                {
                    // GetBaseException returns the innermost exception, so the 400 body carries
                    // the root cause rather than a wrapper's message.
                    return BadRequest(ex.GetBaseException().Message);
                }

                // Success uses the localized message and failure uses fixed text; id is whatever
                // the service returned in response.Id.
                return new OkObjectResult(new
                {
                    showModal = false,
                    success = saveResult,
                    message = saveResult ?
                    L["Info:SaveSuccess"].Value : "No Test added, please add a test.",
                    id = qcInfoId
                });

            }
            // Invalid input never reaches AddInfoAsync and gets the page back instead of JSON.
            return Page();

        }
    }
}
