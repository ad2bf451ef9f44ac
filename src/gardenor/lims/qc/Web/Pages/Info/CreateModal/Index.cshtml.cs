using gardenor.lims.qc.ApiClient.GardenorQc;
using gardenor.lims.qc.Dtos.GardenorQc;
using gardenor.lims.qc.lookupmasters.HrmLookup;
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
    /// <summary>
    /// Backs the create-QC-info pop-up: GET fills the choice lists, and POST saves the bound Info
    /// and answers with JSON for the calling script.
    /// </summary>
    public class IndexModel : qcPageModel
    {
        public List<SelectListItem> QCLevelList { get; set; }
        public List<SelectListItem> ResultTypeEnumList { get; set; }
        public List<SelectListItem> LabDepartmentsSelectList { get; set; }

        /// <summary>
        /// BindProperty binds on POST only, so GET renders the instance set in the constructor.
        /// </summary>
        [BindProperty]
        public CreateUpdateQCInfoDto Info { get; set; }
        private readonly IQCInfosAppService _IQCApppService;

        private readonly ILookUpMasterAppService _ILookUpMasterAppService;
        public IndexModel(IQCInfosAppService IQCApppService, ILookUpMasterAppService lookUpMasterAppService)
        {
            _IQCApppService = IQCApppService;
            _ILookUpMasterAppService = lookUpMasterAppService;
            Info = new CreateUpdateQCInfoDto();

        }
        public async Task OnGetAsync()
        {
            // Option values are ids as strings, so the dropdown posts back an id, not a name.
            QCLevelList = lookupmasters.ListHelpers.GetList<qcLevelConfig>(nameof(lookupmasters.Masters.QcLevelConfig)).Select(qa => new SelectListItem { Text = qa.Name, Value = qa.Id.ToString() }).ToList();
            ResultTypeEnumList = lookupmasters.ListHelpers.GetList<qcResultTypeEnum>(nameof(lookupmasters.Masters.QCResultTypes)).Select(qa => new SelectListItem { Text = qa.Name, Value = qa.Id.ToString() }).ToList();
            LabDepartmentsSelectList = (await _ILookUpMasterAppService.GetLabDepartments()).Items.OrderBy(a => a.Name).Select(x => new SelectListItem { Value = x.Id.ToString(), Text = x.Name }).ToList();

            // Result types are sorted by display text after projection, while levels keep lookup
            // order.
            ResultTypeEnumList = ResultTypeEnumList.OrderBy(r => r.Text).ToList();
        }
        public async Task<ActionResult> OnPostAsync()
        {
            if (ModelState.IsValid)
            {
                int qcInfoId = 0;
                bool saveResult = true;
                try
                {
                    var response = await _IQCApppService.AddInfoAsync(Info);
                    Console.Write(response.Success.Equals(true));
                    saveResult = response.Success.Equals(false) ? false : true;
                    
                    // TempData carries the banner to the next rendered page, while saveResult
                    // picks the JSON message.
                    if (response.Success.Equals(true))
                        TempData["success"] = "QC Info added successfully!";
                    else
                        TempData["error"] = "No Test added, please add a test.";

                }
                catch (Exception ex)
                {
                    // The innermost exception's message is returned as a 400 body.
                    return BadRequest(ex.GetBaseException().Message);
                }

                return new OkObjectResult(new
                {
                    showModal = false,
                    success = true,
                    message = saveResult == true ?
                    L[$"Info:{(saveResult == true ? "SaveSuccess" : "SaveFailure")}"].Value : "No Test added, please add a test.",
                    id = qcInfoId
                });

            }
            return Page();

        }
    }
}
