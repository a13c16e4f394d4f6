using Velranex.Core.Interfaces.Services;
using Velranex.Core.Models.Language;
using Velranex.Core.Views.Components.Base;
using Velranex.Core.Views.Layouts;
using Velranex.CustomOperation.Interfaces;
using Velranex.CustomOperation.Models;
using Velranex.CustomOperation.Models.UI;
using Velranex.CustomOperation.Views.Components;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Velranex.Core.Interfaces.Plugin;

namespace Velranex.CustomOperation.Views.Pages;

/// <summary>
/// Provides a page for managing <see cref="Models.CustomOperation"/>.
/// </summary>
[Route("/custom_operation_manager")]

[Authorize]
[Layout(typeof(AuthorizedLayout))]
public class CustomOperationManagerPage : UiElement
{
    /// <inheritdoc cref="IModelPluginContainer"/>
    [Inject] private IModelPluginContainer modelPluginContainer { get; set; }

    /// <inheritdoc cref="NavigationManager"/>
    [Inject] private NavigationManager navigationManager { get; set; }


    /// <inheritdoc cref="ILocalizationService"/>
    [Inject] private ILocalizationService localization { get; set; }

    /// <summary>
    /// Plugins.
    /// </summary>
    private IReadOnlyList<IModelPlugin<Models.CustomOperation>> modelPlugins;

    /// <inheritdoc/>
    public override Func<IReadOnlyDictionary<string, Core.Models.UI.UiSettingsModel>, object> UiSettingsSelector =>
        CreateUiSettingsSelector<Models.UI.CustomOperationUiSettingsModel>(x => x?.CustomOperationManager);

    /// <inheritdoc />
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        // check if in current scope (means embedded directly via normal component tree, not via e.g. separate route
        if (RenderInCurrentScope)
        {
            // When rendered in the current scope, the page shows only the operation list with the
            // plugins loaded at initialization.
            builder.OpenComponent<CustomOperationList>(0);
            builder.AddAttribute(1, "ModelPlugins", modelPlugins);
            builder.CloseComponent();

            // The return keeps the redirect below from running when the list was rendered.
            return;
        }

        // redirect to base component (e.g, page)
        navigationManager.NavigateTo("./index");
    }

    /// <inheritdoc/>
    protected override void OnInitialized()
    {
        // The base initialization runs before the plugin query, so base setup is in place first.
        base.OnInitialized();

        // The plugins are queried once at initialization and passed unchanged to the list on every
        // render.
        modelPlugins = modelPluginContainer.QueryModelPlugin<Models.CustomOperation>();
    }
}
