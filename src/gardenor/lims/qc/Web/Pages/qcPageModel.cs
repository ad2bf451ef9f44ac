/*
 * Base page model that points localization at qcResource and reads the user's lab location from
 * the LabLocationId claim, giving 0 when the claim is missing or not an integer. It also resolves
 * the request's scoped ControlRuleManager on demand.
 */
using gardenor.lims.qc.Localization;
using gardenor.lims.qc.Review;
using Volo.Abp.AspNetCore.Mvc.UI.RazorPages;

namespace gardenor.lims.qc.Web.Pages
{
    public abstract class qcPageModel : AbpPageModel
    {
        protected qcPageModel()
        {
            LocalizationResourceType = typeof(qcResource);
        }

        /// <summary>
        /// The signed-in user's lab location.
        /// </summary>
        public int LabLocationId => int.TryParse(User.FindFirst("LabLocationId")?.Value, out var id) ? id : 0;

        protected ControlRuleManager controlRuleManager => HttpContext.RequestServices.GetRequiredService<ControlRuleManager>();
    }
}
