/*
 * Backs the create-QC-info modal. On GET it turns GLAB lab departments into dropdown options and
 * lists every QCResultType member as an option. A separate GET handler returns the QC levels for a
 * chosen result type as JSON, so the level dropdown can be refilled when the result type changes.
 */
using gardenor.lims.qc.GlabProxy;
using gardenor.lims.qc.QC.DDLsResult;
using gardenor.lims.qc.QC.Info;
using gardenor.lims.qc.QC.Level;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.Rendering;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace gardenor.lims.qc.Web.Pages.Info.CreateModal
{
    [Authorize("qc.Info.Create")]
    public partial class IndexModel : qcPageModel
    {
        public IConfiguredGlabProxy GlabProxyConfigured;
        [BindProperty]
        public CreateUpdateQCInfoDto Info { get; set; }
        public List<SelectListItem> LabDepartmentsSelectList { get; set; } = new List<SelectListItem>();
        public List<SelectListItem> ResultTypeEnumList { get; set; } = new List<SelectListItem>();
        [BindProperty]
        public List<SelectListItem> QCLevelList { get; set; } = new List<SelectListItem>();
        /// <summary>
        /// Only fills the dropdown sources.
        /// </summary>
        public async Task OnGetAsync()
        {
            string labDepartmentsResult = await GlabProxyConfigured.GetLabDepartmentsAsync().ConfigureAwait(false);
            var labDepartmentsList = JsonConvert.DeserializeObject<GlabDDLResultDto>(labDepartmentsResult).Data;
            // Uses the SelectListItem(text, value) constructor: the department name is the text,
            // and its int key rendered as a string is the value.
            LabDepartmentsSelectList = labDepartmentsList.Select(x => new SelectListItem(x.Value, x.Key.ToString())).ToList();

            // Enumerates every member of QCResultType in declared order. Each option's value is
            // the member's integer and its text is the member name; a member with value 2 gives
            // Value "2".
            foreach (var value in Enum.GetValues(typeof(QCResultType)))
            {

                ResultTypeEnumList.Add(new SelectListItem
                {

                    Value = ((int)value).ToString(),
                    Text = ((QCResultType)value).ToString()
                });

            }
        }

        /// <summary>
        /// Razor Pages maps this to handler=Levels on GET. id is the integer result type taken from
        /// ResultTypeEnumList, and the level list is returned unchanged as JSON.
        /// </summary>
        public async Task<IActionResult> OnGetLevelsAsync(int id) => new JsonResult(await QCLevelAppService.GetQcLevelByResultTypeIdAsync(id).ConfigureAwait(false));
    }
}
