// Stand-in for ABP's Volo.Abp.AspNetCore.Mvc.UI: Razor page base with a lazily created localizer.
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.RazorPages;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Localization;

namespace Volo.Abp.AspNetCore.Mvc.UI.RazorPages;

public abstract class AbpPageModel : PageModel
{
    private IStringLocalizer _l;
    protected Type LocalizationResourceType { get; set; }
    /// <summary>
    /// Without LocalizationResourceType this stub localizes by the page's type, unlike ABP, which
    /// uses the default resource.
    /// </summary>
    public IStringLocalizer L => _l ??= HttpContext.RequestServices.GetRequiredService<IStringLocalizerFactory>().Create(LocalizationResourceType ?? GetType());
    public NoContentResult NoContent() => new NoContentResult();
}
