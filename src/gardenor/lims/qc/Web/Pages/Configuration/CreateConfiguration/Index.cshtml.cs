/*
 * Serves the create-configuration page: two GET handlers return JSON, one listing a lab
 * department's lot numbers and one describing the QC info for a chosen lot, while the POST handler
 * saves the bound configuration DTO and returns the new id as JSON.
 */
using gardenor.lims.qc.QC.Configuration;
using gardenor.lims.qc.QC.Info;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.RazorPages;
using Microsoft.AspNetCore.Mvc.Rendering;
using System;
using System.Linq;
using System.Threading.Tasks;

namespace gardenor.lims.qc.Web.Pages.Configuration.CreateConfiguration
{
    public partial class IndexModel : qcPageModel
    {
        public string ConfigurationCode { get; set; }
        private readonly IQCInfoAppService QCInfoAppService;
        private readonly IQCConfigurationAppService QCConfigurationAppService;

        public async Task<IActionResult> OnGetLotsAsync(int id)
        {
            return new JsonResult(await QCInfoAppService.GetQcLotNumbersByLabDepertmentIdAsync(id).ConfigureAwait(false));
        }

        public async Task<IActionResult> OnGetQCInfoAsync(int labDepartmentId, string lotNumber)
        {
            // Only the department's first 1,000 infos are searched, so a lot beyond them or no
            // match at all makes First throw InvalidOperationException.
            var infos = await QCInfoAppService.GetListAsync(new QCInfoGetListInput { LabDepartmentId = labDepartmentId, MaxResultCount = 1_000 }).ConfigureAwait(false);
            var info = infos.Items.First(x => x.QCLotNumber == lotNumber);
            // Level is null when the info has no QC level.
            return new JsonResult(new { info.Id, info.Name, Level = info.QCLevel?.Name });
        }

        /// <summary>
        /// Stores the configuration with its first instrument row; the template comes from the
        /// qcSettingsTemplateId select and the QC info id from the field the lot choice sets.
        /// </summary>
        public async Task<IActionResult> OnPostAsync(Guid? qcSettingsTemplateId)
        {
            if (!ModelState.IsValid)
            {
                return Page();
            }
            // The template id is bound as its own parameter, so it is copied onto the DTO before
            // the create call.
            QCConfigurationDto.QCSettingsTemplateId = qcSettingsTemplateId;
            var id = await QCConfigurationAppService.CreateAsync(QCConfigurationDto).ConfigureAwait(false);
            // Success is answered with a 200 JSON object holding the localized message and the new
            // id.
            return new OkObjectResult(new { showModal = false, success = true, message = L["Configuration:SaveSuccess"].Value, id });
        }
 }
}
