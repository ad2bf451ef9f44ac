// Stand-in for ABP's Volo.Abp.AspNetCore.Mvc.UI.Bootstrap: card, grid and button tag helpers rendering Bootstrap 5 markup.
using System.Text.Encodings.Web;
using Microsoft.AspNetCore.Mvc.TagHelpers;
using Microsoft.AspNetCore.Razor.TagHelpers;

namespace Volo.Abp.AspNetCore.Mvc.UI.Bootstrap.TagHelpers
{
    public abstract class AbpDivTagHelper(string css) : TagHelper
    {
        public override void Process(TagHelperContext context, TagHelperOutput output)
        {
            output.TagName = "div";
            output.TagMode = TagMode.StartTagAndEndTag;
            output.AddClass(css, HtmlEncoder.Default);
        }
    }
}

namespace Volo.Abp.AspNetCore.Mvc.UI.Bootstrap.TagHelpers.Card
{
    [HtmlTargetElement("abp-card")] public class AbpCardTagHelper() : AbpDivTagHelper("card");
    [HtmlTargetElement("abp-card-header")] public class AbpCardHeaderTagHelper() : AbpDivTagHelper("card-header");
    [HtmlTargetElement("abp-card-body")] public class AbpCardBodyTagHelper() : AbpDivTagHelper("card-body");
    [HtmlTargetElement("abp-card-footer")] public class AbpCardFooterTagHelper() : AbpDivTagHelper("card-footer");
}

namespace Volo.Abp.AspNetCore.Mvc.UI.Bootstrap.TagHelpers.Grid
{
    [HtmlTargetElement("abp-row")] public class AbpRowTagHelper() : AbpDivTagHelper("row");

    [HtmlTargetElement("abp-column")]
    public class AbpColumnTagHelper : TagHelper
    {
        public string Size { get; set; }
        public string SizeSm { get; set; }
        public string SizeMd { get; set; }
        public string SizeLg { get; set; }

        public override void Process(TagHelperContext context, TagHelperOutput output)
        {
            output.TagName = "div";
            output.TagMode = TagMode.StartTagAndEndTag;
            var css = new[] { ("", Size), ("sm-", SizeSm), ("md-", SizeMd), ("lg-", SizeLg) }
                .Where(s => !string.IsNullOrEmpty(s.Item2)).Select(s => "col-" + s.Item1 + s.Item2.TrimStart('_')).DefaultIfEmpty("col");
            foreach (var c in css) output.AddClass(c, HtmlEncoder.Default);
        }
    }
}

namespace Volo.Abp.AspNetCore.Mvc.UI.Bootstrap.TagHelpers.Button
{
    /// <summary>
    /// Only button-type and text are bound here; ABP's abp-button also handles icon, busy-text and
    /// disabled, which this stub passes through as plain HTML attributes.
    /// </summary>
    [HtmlTargetElement("abp-button")]
    public class AbpButtonTagHelper : TagHelper
    {
        public string ButtonType { get; set; }
        public string Text { get; set; }

        public override async Task ProcessAsync(TagHelperContext context, TagHelperOutput output)
        {
            output.TagName = "button";
            output.TagMode = TagMode.StartTagAndEndTag;
            if (!output.Attributes.ContainsName("type")) output.Attributes.SetAttribute("type", "button");
            output.AddClass("btn", HtmlEncoder.Default);
            if (!string.IsNullOrEmpty(ButtonType)) output.AddClass("btn-" + ButtonType.ToLowerInvariant().Replace('_', '-'), HtmlEncoder.Default);
            if (Text != null && (await output.GetChildContentAsync()).IsEmptyOrWhiteSpace) output.Content.SetContent(Text);
        }
    }
}
