// Stand-in for ABP's Volo.Abp.AspNetCore.Mvc.UI.Bundling: plain script/style tags and fixed global bundles.
using Microsoft.AspNetCore.Mvc.Rendering;
using Microsoft.AspNetCore.Mvc.ViewFeatures;
using Microsoft.AspNetCore.Razor.TagHelpers;

namespace Volo.Abp.AspNetCore.Mvc.UI.Bundling;

[HtmlTargetElement("abp-script")]
public class AbpScriptTagHelper : TagHelper
{
    public override void Process(TagHelperContext context, TagHelperOutput output)
    {
        output.TagName = "script";
        output.TagMode = TagMode.StartTagAndEndTag;
    }
}

[HtmlTargetElement("abp-style")]
public class AbpStyleTagHelper : TagHelper
{
    public string Src { get; set; }

    public override void Process(TagHelperContext context, TagHelperOutput output)
    {
        output.TagName = "link";
        output.TagMode = TagMode.SelfClosing;
        output.Attributes.SetAttribute("rel", "stylesheet");
        output.Attributes.SetAttribute("href", Src);
    }
}

/// <summary>
/// Only the fixed names below render anything in this stub; ABP builds named bundles from the
/// contributors configured in its bundling options.
/// </summary>
public abstract class AbpBundleTagHelper(IReadOnlyDictionary<string, string> bundles) : TagHelper
{
    [ViewContext, HtmlAttributeNotBound] public ViewContext ViewContext { get; set; }
    public string Name { get; set; }

    public override void Process(TagHelperContext context, TagHelperOutput output)
    {
        output.TagName = null;
        var http = ViewContext.HttpContext;
        if (Name == null || !bundles.TryGetValue(Name, out var html) || http.Request.Headers["X-Requested-With"] == "XMLHttpRequest"
            || !http.Items.TryAdd("AbpBundle:" + Name, true))
            output.SuppressOutput();
        else
            output.Content.SetHtmlContent(html);
    }
}

[HtmlTargetElement("abp-script-bundle")]
public class AbpScriptBundleTagHelper() : AbpBundleTagHelper(new Dictionary<string, string>
{
    ["ScriptGlobalBundle"] = "<script src=\"/libs/jquery/jquery.min.js\"></script><script src=\"/libs/bootstrap/js/bootstrap.bundle.min.js\"></script>"
});

[HtmlTargetElement("abp-style-bundle")]
public class AbpStyleBundleTagHelper() : AbpBundleTagHelper(new Dictionary<string, string>
{
    ["StyleGlobalBundle"] = "<link rel=\"stylesheet\" href=\"/libs/bootstrap/css/bootstrap.min.css\" />"
});
