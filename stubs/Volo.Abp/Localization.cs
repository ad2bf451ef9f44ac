// Stand-in for ABP's Volo.Abp.Localization: string localizer reading embedded "*.en.json" resources.
using System.Collections.Concurrent;
using System.Text.Json;
using Microsoft.Extensions.Localization;

namespace Volo.Abp.Localization;

public class JsonStringLocalizerFactory : IStringLocalizerFactory
{
    private readonly ConcurrentDictionary<Type, JsonStringLocalizer> _cache = new();

    public IStringLocalizer Create(Type resourceSource) => _cache.GetOrAdd(resourceSource, t =>
    {
        var texts = new Dictionary<string, string>();
        var asm = t.Assembly;
        // Only English files are read here and the current culture is ignored; ABP picks the JSON
        // texts matching the current UI culture.
        foreach (var name in asm.GetManifestResourceNames().Where(n => n.EndsWith(".en.json", StringComparison.OrdinalIgnoreCase)))
        {
            using var s = asm.GetManifestResourceStream(name);
            using var doc = JsonDocument.Parse(s, new JsonDocumentOptions { CommentHandling = JsonCommentHandling.Skip, AllowTrailingCommas = true });
            if (doc.RootElement.TryGetProperty("texts", out var e))
                foreach (var p in e.EnumerateObject()) texts[p.Name] = p.Value.GetString();
        }
        return new JsonStringLocalizer(texts);
    });

    public IStringLocalizer Create(string baseName, string location) => new JsonStringLocalizer(new Dictionary<string, string>());
}

public class JsonStringLocalizer(IReadOnlyDictionary<string, string> texts) : IStringLocalizer
{
    public LocalizedString this[string name]
    {
        get { texts.TryGetValue(name, out var v); return new LocalizedString(name, v ?? name, resourceNotFound: v == null); }
    }

    public LocalizedString this[string name, params object[] arguments]
    {
        get { var s = this[name]; return new LocalizedString(name, string.Format(s.Value, arguments), s.ResourceNotFound); }
    }

    public IEnumerable<LocalizedString> GetAllStrings(bool includeParentCultures) => texts.Select(p => new LocalizedString(p.Key, p.Value));
}
