// Stand-in for ABP's Volo.Abp.UI.Navigation: menus built by contributors, filtered by the current user's rights.
using System.Security.Claims;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Localization;

namespace Volo.Abp.UI.Navigation;

public interface IMenuContributor { Task ConfigureMenuAsync(MenuConfigurationContext context); }

public class MenuConfigurationContext(ApplicationMenu menu, IServiceProvider serviceProvider)
{
    public ApplicationMenu Menu { get; } = menu;
    public IServiceProvider ServiceProvider { get; } = serviceProvider;
    public IStringLocalizer GetLocalizer<T>() => ServiceProvider.GetRequiredService<IStringLocalizerFactory>().Create(typeof(T));
}

public class ApplicationMenu(string name)
{
    public string Name { get; } = name;
    public List<ApplicationMenuItem> Items { get; } = new();
    public ApplicationMenu AddItem(ApplicationMenuItem item) { Items.Add(item); return this; }
}

/// <summary>
/// Items here cannot hold child items, unlike ABP's ApplicationMenuItem, which keeps its own Items
/// list for sub-menus.
/// </summary>
public class ApplicationMenuItem(string name, string displayName, string url = null, string icon = null, int order = 1000)
{
    public string Name { get; set; } = name;
    public string DisplayName { get; set; } = displayName;
    public string Url { get; set; } = url;
    public string Icon { get; set; } = icon;
    public int Order { get; set; } = order;
    public bool IsAuthenticationRequired { get; set; }
    public List<string> RequiredPermissions { get; } = new();
    public ApplicationMenuItem RequireAuthenticated() { IsAuthenticationRequired = true; return this; }
    public ApplicationMenuItem RequirePermissions(params string[] permissions) { RequiredPermissions.AddRange(permissions); return this; }
}

public static class StandardMenus { public const string Main = "Main"; }

public interface IMenuManager { Task<ApplicationMenu> GetAsync(string name); }

public class MenuManager(IEnumerable<IMenuContributor> contributors, IServiceProvider services, IHttpContextAccessor http, IAuthorizationService auth) : IMenuManager
{
    public async Task<ApplicationMenu> GetAsync(string name)
    {
        var menu = new ApplicationMenu(name);
        var context = new MenuConfigurationContext(menu, services);
        foreach (var c in contributors) await c.ConfigureMenuAsync(context);
        var user = http.HttpContext?.User ?? new ClaimsPrincipal(new ClaimsIdentity());
        var kept = new List<ApplicationMenuItem>();
        foreach (var item in menu.Items.OrderBy(i => i.Order))
        {
            if (item.IsAuthenticationRequired && user.Identity?.IsAuthenticated != true) continue;
            var ok = true;
            foreach (var p in item.RequiredPermissions)
                if (!(await auth.AuthorizeAsync(user, p)).Succeeded) { ok = false; break; }
            if (ok) kept.Add(item);
        }
        menu.Items.Clear();
        menu.Items.AddRange(kept);
        return menu;
    }
}
