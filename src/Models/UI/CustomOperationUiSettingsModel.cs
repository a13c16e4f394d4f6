using Velranex.Core.Models.UI;

namespace Velranex.CustomOperation.Models.UI;

/// <summary>The plug-in's UI settings: per section, the operations the user may use.</summary>
public class CustomOperationUiSettingsModel : UiSettingsModel
{
    public UiSettingsSection? CustomOperationManager { get; set; }

    public UiSettingsSection? CustomOperation { get; set; }
}
