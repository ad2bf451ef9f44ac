/*
 * Adds six QC entries to the main navigation menu, each with a localized title, a page URL, an
 * icon, a sign-in requirement and a permission. The framework calls ConfigureMenuAsync once per
 * menu being built. It gets the localizer for qcResource and passes it on only when the menu is
 * the main one. ConfigureMainMenuAsync appends the items in sequence. They all share order 1000,
 * so that value does not rank them against each other.
 */
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Localization;
using gardenor.lims.qc.Localization;
using System.Threading.Tasks;
using Volo.Abp.Authorization.Permissions;
using Volo.Abp.UI.Navigation;


namespace gardenor.lims.qc.Web.Menus
{
    public class qcMenuContributor : IMenuContributor
    {
        private readonly IConfiguration Configuration;

        public qcMenuContributor(IConfiguration configuration)
        {
            Configuration = configuration;
        }

        public async Task ConfigureMenuAsync(MenuConfigurationContext context)
        {
            var l = context.GetLocalizer<qcResource>();

            // Any other menu, such as a user or shortcut menu, passes through untouched and gets
            // no QC items.
            if (context.Menu.Name == StandardMenus.Main)
            {
                await ConfigureMainMenuAsync(context, l);
            }
        }



        /// <summary>
        /// Nothing here is awaited, so the method returns Task.CompletedTask instead of being
        /// async.
        /// </summary>
        private Task ConfigureMainMenuAsync(MenuConfigurationContext context, IStringLocalizer l)
        {
            // Each item is hidden unless the user is signed in and also holds the named
            // permission; both conditions must hold.
            context.Menu.AddItem(new ApplicationMenuItem(
                      qcMenus.QCInfo,
                     l["Menu:QCInfo"],
                     url: "/Info/Index",
                     icon: "ft-info",
                     order: 1000
                     ).RequireAuthenticated().RequirePermissions("qc.Info"));
            context.Menu.AddItem(new ApplicationMenuItem(
                     qcMenus.Configuration,
                     l["Menu:Configuration"],
                     url: "/Configuration/Index",
                     icon: "fa fa-cog",
                     order: 1000
                     ).RequireAuthenticated().RequirePermissions("qc.Configuration"));
            // The item name is qc.Settings but the required permission is qc.SettingsTemplate, so
            // item names and permission names cannot be derived from one another.
            context.Menu.AddItem(new ApplicationMenuItem(
                     qcMenus.Settings,
                     l["Menu:Settings"],
                     url: "/Settings/Index",
                     icon: "fa fa-wrench",
                     order: 1000
                     ).RequireAuthenticated().RequirePermissions("qc.SettingsTemplate"));
            context.Menu.AddItem(new ApplicationMenuItem(
                     qcMenus.QCReagent,
                     l["Menu:Reagent"],
                     url: "/Reagent/Index",
                     icon: "fa fa-flask",
                     order: 1000
                     ).RequireAuthenticated().RequirePermissions("qc.Reagent"));

            context.Menu.AddItem(new ApplicationMenuItem(
                     qcMenus.QCResultSubmission,
                     l["Menu:QCResultSubmission"],
                     url: "/Result/Index",
                     icon: "fa fa-list",
                     order: 1000
                     ).RequireAuthenticated().RequirePermissions("qc.Result"));
            // The localization key Menu:QCChartsReview differs from the item name qc.QCReview, so
            // renaming one does not affect the other.
            context.Menu.AddItem(new ApplicationMenuItem(
                     qcMenus.QCReview,
                     l["Menu:QCChartsReview"],
                     url: "/Review/Index",
                     icon: "ft-bar-chart",
                     order: 1000
                     ).RequireAuthenticated().RequirePermissions("qc.Review"));

            return Task.CompletedTask;
        }
    }
}
