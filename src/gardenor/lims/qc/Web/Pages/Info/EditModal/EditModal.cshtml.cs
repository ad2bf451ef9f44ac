/*
 * Backs the edit-QC-info modal. OnGetAsync loads the record by Id twice, once in its update shape
 * and once with its level. It then fills the department, result-type and level dropdowns, marking
 * the level whose Id equals Info.QCLevelId as selected. OnGetLevelsAsync serves level lists as
 * JSON when the result type changes. OnPostAsync saves the bound Info under the same Id.
 */
using gardenor.lims.qc.EnumDto;
using gardenor.lims.qc.GlabProxy;
using gardenor.lims.qc.QC.DDLsResult;
using gardenor.lims.qc.QC.Info;
using gardenor.lims.qc.QC.Level;
using gardenor.lims.qc.SelectTwoDto;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.Rendering;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Volo.Abp.Application.Dtos;

namespace gardenor.lims.qc.Web.Pages.Info.EditModal
{
    [Authorize("qc.Info.Edit")]
    public class IndexModel : qcPageModel
    {
        public IConfiguredGlabProxy GlabProxyConfigured;
        private readonly IQCInfoAppService QCInfoAppService;
        private readonly IQCLevelAppService QCLevelAppService;
        /// <summary>
        /// Binds on GET so the modal URL names the record to load, and on POST so the update
        /// targets the same record.
        /// </summary>
        [BindProperty(SupportsGet = true)]
        public Guid Id { get; set; }
        [BindProperty]
        public CreateUpdateQCInfoDto Info { get; set; }

        [BindProperty]
        public QCLevelEnumDto Level { get; set; }
        private JsonSerializerSettings settings = new JsonSerializerSettings { StringEscapeHandling = StringEscapeHandling.EscapeHtml };
        public List<SelectListItem> LabDepartmentsSelectList { get; set; } = new List<SelectListItem>();
        public List<SelectListItem> ResultTypeEnumList { get; set; } = new List<SelectListItem>();
        [BindProperty]
        public List<SelectListItem> QCLevelList { get; set; } = new List<SelectListItem>();

        public IndexModel(IConfiguredGlabProxy glabProxyConfigured, IQCInfoAppService qCInfoAppService, IQCLevelAppService qCLevelAppService)
        {
            GlabProxyConfigured = glabProxyConfigured;
            QCInfoAppService = qCInfoAppService;
            QCLevelAppService = qCLevelAppService;
        }

        public async Task OnGetAsync()
        {
            // Both reads must finish before the level query below, which needs
            // Level.QCResultTypeId, and before the Selected check, which needs Info.QCLevelId.
            Info = await QCInfoAppService.GetInfoForUpdateWithLevelAsync(Id).ConfigureAwait(false);
            var level = await QCInfoAppService.GetWithLevelAsync(Id).ConfigureAwait(false);
            Level = level.QCLevel;

            string labDepartmentsResult = await GlabProxyConfigured.GetLabDepartmentsAsync().ConfigureAwait(false);

            var labDepartmentsList = JsonConvert.DeserializeObject<GlabDDLResultDto>(labDepartmentsResult).Data;
            LabDepartmentsSelectList = labDepartmentsList.Select(x => new SelectListItem(x.Value, x.Key.ToString())).ToList();

            foreach (var value in Enum.GetValues(typeof(QCResultType)))
            {

                ResultTypeEnumList.Add(new SelectListItem
                {

                    Value = ((int)value).ToString(),
                    Text = ((QCResultType)value).ToString()
                });

            }
            // Levels are fetched for the stored record's result type, so the initial options match
            // the saved data. If Level.QCResultTypeId is 2, only type-2 levels are listed.
            var lines = await QCLevelAppService.GetQcLevelByResultTypeIdAsync(Level.QCResultTypeId).ConfigureAwait(false);
            QCLevelList = lines.Select(x => new SelectListItem
            {

                Value = x.Id.ToString(),
                Text = x.Text,
                Selected = x.Id == Info.QCLevelId

            }).ToList();
        }

        /// <summary>
        /// Same JSON handler as in the create modal; the client calls it with handler=Levels when
        /// the result type is switched.
        /// </summary>
        public async Task<IActionResult> OnGetLevelsAsync(int id) => new JsonResult(await QCLevelAppService.GetQcLevelByResultTypeIdAsync(id).ConfigureAwait(false));

        public async Task<ActionResult> OnPostAsync()
        {
            // On invalid input, Page() re-renders without rerunning OnGetAsync, so the department
            // and result-type lists, which are not bound, come back empty.
            if (ModelState.IsValid)
            {
                await QCInfoAppService.UpdateAsync(Id, Info).ConfigureAwait(false);
                // Returns HTTP 200 with showModal false, success true, the localized
                // Info:SaveSuccess text and the record Id.
                return new OkObjectResult(new { showModal = false, success = true, message = L["Info:SaveSuccess"].Value, id = Id });
            }
            return Page();
        }
    }
}
