/*
 * Edits a string-to-string dictionary as a list of key/value lines. AddLine validates the entry
 * form, adds the pair only under a new key and reports the dictionary through ItemsChanged, while
 * DeleteParameter removes a key and reports the result.
 */
using Velranex.Core.Models.Language;
using Microsoft.AspNetCore.Components;
using MudBlazor;
using Velranex.Core.Interfaces.Services;

namespace Velranex.CustomOperation.Views.Components;

public partial class ActionParametersList
{
    [Inject] private ILocalizationService localization { get; set; }
    
    [Parameter] public string                                Label             { get; set; }
    [Parameter] public bool                                  ReadOnly          { get; set; }
    [Parameter] public bool                                  IsNullable        { get; set; }
    [Parameter]   public Dictionary<string, string>?         Items             { get; set; }
    [Parameter]   public EventCallback<Dictionary<string, string>?> ItemsChanged { get; set; }
    private string newElementKey = string.Empty;
    private string newElementValue = string.Empty;
    private MudForm parameterForm;

    private async Task AddLine() 
    {
        await parameterForm.Validate();
        
        if (!parameterForm.IsValid)
        {
            return;
        }
        
        // A null list is replaced by a new dictionary so the first line can still be added.
        Items ??= new Dictionary<string, string>();
        // A key already in the list is not added; the key field shows an error for that case.
        if (!Items.TryAdd(newElementKey, newElementValue))
        {
            return;
        }
        
        // Items is changed in place, so the view is refreshed before the parent is told.
        StateHasChanged();
        
        await ItemsChanged.InvokeAsync(Items);
        
        // Inputs are cleared only after a successful add, so an invalid or duplicate entry keeps
        // what the user typed.
        newElementKey = string.Empty;
        newElementValue = string.Empty;
    }

    private void DeleteParameter(string elementKey)
    {
        Items?.Remove(elementKey);

        // A nullable list that ends up empty is reported as null, whereas a non-nullable one
        // reports the empty dictionary.
        if (IsNullable && (Items is null || Items.Count == 0))
        {
            ItemsChanged.InvokeAsync(null);
            
            return;
        }    
        
        ItemsChanged.InvokeAsync(Items);
    }
}
