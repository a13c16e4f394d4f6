// Stand-in for the platform's language entry.
using System.Globalization;

namespace Velranex.Core.Views.Components.Language;

public class LanguageData
{
    public CultureInfo CultureInfo { get; set; } = CultureInfo.InvariantCulture;

    public string LanguageFlagImagePath { get; set; } = string.Empty;
}
