// Stand-in for the platform's UI element bases: each element picks its section out of the signed-in user's UI settings (registered in DI, keyed by plug-in name).
using Microsoft.AspNetCore.Components;
using Velranex.Core.Models.UI;

namespace Velranex.Core.Views.Components.Base
{
    public abstract class UiElement : ComponentBase
    {
        [Inject] private IReadOnlyDictionary<string, UiSettingsModel> uiSettings { get; set; } = null!;

        /// <summary>Finds this element's section in the user's UI settings; null when the user has none.</summary>
        public abstract Func<IReadOnlyDictionary<string, UiSettingsModel>, object?> UiSettingsSelector { get; }

        /// <summary>True when the user's settings hold this element's section.</summary>
        protected bool RenderInCurrentScope => UiSettingsSelector(uiSettings) is not null;

        protected Func<IReadOnlyDictionary<string, UiSettingsModel>, object?> CreateUiSettingsSelector<TModel>(Func<TModel?, object?> selector)
            where TModel : UiSettingsModel =>
            settings => selector(settings.Values.OfType<TModel>().FirstOrDefault());

        /// <summary>True when the user's settings list the operation in the section that the selector picks.</summary>
        protected bool IsOperationAvailable<TModel>(Func<TModel, List<UiOperation>?> selector, UiOperation operation) where TModel : UiSettingsModel =>
            uiSettings.Values.OfType<TModel>().FirstOrDefault() is { } model && (selector(model)?.Contains(operation) ?? false);
    }
}

namespace Velranex.Core.Views.Widgets
{
    public abstract class WidgetBase : Velranex.Core.Views.Components.Base.UiElement
    {
    }
}
