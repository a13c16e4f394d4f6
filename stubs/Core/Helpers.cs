// Stand-in for the platform's helpers: deep clone through JSON and HTML sanitizing through HtmlSanitizer.
using Ganss.Xss;
using Microsoft.AspNetCore.Components;
using Newtonsoft.Json;

namespace Velranex.Core.Shared.Helpers
{
    public static class ObjectHelper
    {
        public static T Clone<T>(T value) => JsonConvert.DeserializeObject<T>(JsonConvert.SerializeObject(value))!;
    }
}

namespace Velranex.Core.Views.Helpers
{
    public static class MarkupStringExtensions
    {
        private static readonly HtmlSanitizer sanitizer = new();

        public static MarkupString Sanitize(this MarkupString markup) => new(sanitizer.Sanitize(markup.Value));
    }
}
