/*
 * Gives page models Newtonsoft.Json settings that escape HTML-sensitive characters such as < and &
 * in serialized strings.
 */
using Newtonsoft.Json;

namespace gardenor.lims.qc.Web.Pages.Shared
{
    public abstract class QuaModelBase : qcPageModel
    {
        public JsonSerializerSettings JsonSettings { get; } = new JsonSerializerSettings { StringEscapeHandling = StringEscapeHandling.EscapeHtml };
    }
}
