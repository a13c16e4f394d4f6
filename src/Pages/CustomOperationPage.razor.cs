/*
 * Page that loads one custom operation by its route id and runs it on request.
 * OnParametersSetAsync fetches the operation into the shared operation field, and ExecuteOperation
 * later sends it with form data built from its schema. When the run succeeds and the operation's
 * UI action is a redirect, ExecuteOperation reads the target and delay from the operation's action
 * parameters, waits, then navigates. isLoading is raised around both the fetch and the run.
 */
using Velranex.Core.Views.Components.Base;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Velranex.CustomOperation.Interfaces;
using Velranex.Core.Views.ViewLogic;
using Velranex.Core.Views.Layouts;
using Microsoft.AspNetCore.Components.Web;
using Velranex.RecursiveInput.Models.AbstractBases;
using Velranex.RecursiveInput.Implementation.Helpers;
using Velranex.CustomOperation.Models;
using Velranex.Core.Models.Language;
using Velranex.Core.Models.UI;
using Velranex.CustomOperation.Models.UI;
using Velranex.CustomOperation.Models.Languages;
using Velranex.Core.Interfaces.Services;

namespace Velranex.CustomOperation.Views.Pages;

[Route("/custom_operation/{OperationId:int}")]
[Authorize]
[Layout(typeof(AuthorizedLayout))]
public partial class CustomOperationPage : UiElement
{
    /// <summary>
    /// The action type that triggers navigation, and the parameter keys read from
    /// UiActionParameters for it.
    /// </summary>
    private const string ACTION_REDIRECT_TO_PAGE = "RedirectToPage";
    private const string URL_KEY                 = "Url";
    private const string URL_PARAMETERS_KEY      = "UrlParams";
    private const string URL_DELAY_KEY           = "Delay";
    [Inject] private PopupService                     popupService              { get; set; }
    [Inject] private NavigationManager                navigationManager         { get; set; }
    [Inject] private ICustomOperationService          customOperationService    { get; set; }
    [Inject] private ILocalizationService             localization              { get; set; }

    /// <inheritdoc />
    public override Func<IReadOnlyDictionary<string, UiSettingsModel>, object> UiSettingsSelector =>
        CreateUiSettingsSelector<CustomOperationUiSettingsModel>(x => x?.CustomOperation);

    [Parameter] public int OperationId { get; set; }

    private bool     isLoading = false;
    private bool     isValid = true;
    /// <summary>
    /// Holds the localized redirection text shown while a redirect runs.
    /// </summary>
    private string   action = string.Empty;
    private Velranex.CustomOperation.Models.CustomOperation? operation;

    /// <inheritdoc />
    protected override async Task OnParametersSetAsync()
    {
        // The page shows its loading state until the operation for OperationId arrives.
        isLoading = true;
        operation = await customOperationService.GetById(OperationId);
        isLoading = false;
    }

    private async Task ExecuteOperation() 
    {
        // Nothing runs while no operation is loaded for the current id.
        if (operation is null)
        {
            return;
        }            
        
        if (operation.UiActionType == ACTION_REDIRECT_TO_PAGE)
        {
            // The text is set before the run starts, and this method never clears it, even when
            // the run fails.
            action = localization.GetString<CoreLanguageModel>(x => x.General.RedirectionInProgress);
        }            
        
        isLoading = true;
        // Navigation happens only when the service returns true and the action type is the
        // redirect. FormData stays null for an operation without a form schema.
        if (await customOperationService.ExecuteCustomOperation(new ExecuteCustomOperation
            {
                OperationId = operation.EntryId,
                FormData    = operation.FormSchema is null ? null : SchemaJsonObjectConverter.CreateInstanceDataFromSchema(operation.FormSchema)
            }, response => DefaultErrorProvider.ShowDefaultSuccessMessage(response, popupService))
            .ConfigureAwait(true) && 
            operation.UiActionType is not null && (operation.UiActionType == ACTION_REDIRECT_TO_PAGE)) 
        {
            string url = string.Empty;
            string urlParams = string.Empty;
            string delayString = string.Empty;
            int delay = 0;
            
            if (operation.UiActionParameters is not null)
            {
                // A key that is absent reads as empty.
                url = operation.UiActionParameters.GetValueOrDefault(URL_KEY, string.Empty);
                urlParams = operation.UiActionParameters.GetValueOrDefault(URL_PARAMETERS_KEY, string.Empty);
                delayString = operation.UiActionParameters.GetValueOrDefault(URL_DELAY_KEY, string.Empty);
            }
            
            // Delay is in seconds, so "3" waits 3000 ms. An empty or non-numeric value skips the
            // wait.
            if(int.TryParse(delayString, out delay)) 
            {
                await Task.Delay(delay * 1000)
                    .ConfigureAwait(true);
            }
            
            // Url and UrlParams are always joined with '?', so "/orders" and "id=5" give
            // "/orders?id=5", while "/orders" with no UrlParams gives "/orders?".
            navigationManager.NavigateTo($"{url}?{urlParams}");
        }
        isLoading = false;
    }
}
