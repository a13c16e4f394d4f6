/*
 * Code-behind for a dialog that creates, edits or shows one custom operation. On initialization it
 * loads form-field plugins, preselects the current UI language and, when a Value is given, binds
 * the form to a deep clone of it in data. The lookup methods feed role and relationship-type
 * pickers, either resolving stored ids or running a ten-result name search. SaveOperation
 * validates the form, then creates or updates according to the mode and closes the dialog only
 * when the service reports success.
 */
using Velranex.Core.Interfaces.Services;
using Velranex.Core.Models.General.Popup;
using Velranex.Core.Models.User;
using Velranex.Core.Models.UserRelationship;
using Velranex.Core.Shared.Helpers;
using Velranex.Core.Shared.UI;
using Velranex.Core.Views.Components.Language;
using Velranex.Core.Views.ViewLogic;
using Velranex.CustomOperation.Interfaces;
using Velranex.CustomOperation.Models;
using Velranex.Core.Models.Language;
using Velranex.RecursiveInput.Models.AbstractBases;
using Microsoft.AspNetCore.Components;
using MudBlazor;
using Newtonsoft.Json;

namespace Velranex.CustomOperation.Views.Components;

#pragma warning disable CS8618, CS9264

public partial class CustomOperationDialog
{
	#region Fields

	private MudForm operationForm = default!;
	
	private LanguageSelector languageSelector = default!;

	private HashSet<LanguageData> selectedLangs = new ();

	private IReadOnlyList<Core.Views.Plugin.UIDialogFormFieldPluginBase<CustomOperation.Models.CustomOperation>> formPlugins = new List<Core.Views.Plugin.UIDialogFormFieldPluginBase<CustomOperation.Models.CustomOperation>>();

	private CustomOperation.Models.CustomOperation data = new ();
	
	/// <summary>
	/// Turns a schema into JSON text for editing and parses that text back; null or empty text
	/// yields null instead of reaching the deserializer.
	/// </summary>
	private Converter<SchemaComponentBase> stringSchemaConverter = new ()
	                                                               {
		                                                               SetFunc = value => JsonConvert.SerializeObject(value),
		                                                               GetFunc = text =>
		                                                                         {
			                                                                         if (!string.IsNullOrEmpty(text))
			                                                                         {
				                                                                         return JsonConvert.DeserializeObject<SchemaComponentBase>(text);
			                                                                         }
			                                                                         return null;
		                                                               }
	                                                               };

	#endregion

	#region Components

	[CascadingParameter]
	public MudDialogInstance MudDialog { get; set; } = null!;

	#endregion

	#region Services

	[Inject]
	private PopupService popupService { get; set; }

	[Inject]
	private ICustomOperationService operationService { get; set; }

	[Inject]
	private IUserRelationshipTypeService relationshipTypeService { get; set; }

	[Inject]
	private IUserRoleService roleService { get; set; }

	[Inject]
	private Core.Interfaces.Services.ILocalizationService localization { get; set; }

	#endregion

	#region Parameters

	[Parameter]
	public bool IsEditable { get; set; }
	
	[Parameter]
	public CustomOperation.Models.CustomOperation Value { get; set; }

	#endregion

	#region Properties

	/// <summary>
	/// Modes follow from the two parameters: editable without Value means creating, editable with
	/// Value means editing, read-only with Value means viewing; read-only without Value matches
	/// none of them.
	/// </summary>
	private bool IsCreating => IsEditable && Value == null;

	private bool IsEditing => IsEditable && Value != null;

	private bool IsViewing => !IsEditable && Value != null;

	#endregion

	#region Lifecycle Hooks

	protected override void OnInitialized()
	{
		base.OnInitialized();
		// The plugin query may return null, so an empty list is used instead.
		formPlugins = Core.Views.Plugin.UIPluginContainer.QueryUIPlugin<CustomOperation.Models.CustomOperation, Core.Views.Plugin.UIDialogFormFieldPluginBase<CustomOperation.Models.CustomOperation>>() ?? new List<Core.Views.Plugin.UIDialogFormFieldPluginBase<CustomOperation.Models.CustomOperation>>();
		// The language selection starts with just the currently chosen culture and its flag.
		selectedLangs = new HashSet<LanguageData>{new LanguageData{ CultureInfo = localization.ChoseLanguage(), LanguageFlagImagePath = localization.GetLanguageFlagImagePath()}};
		if (IsEditing || IsViewing)
		{
			// Cloning keeps Value unchanged while the form edits data, so closing without saving
			// leaves the caller's object as it was, and Update can still receive the original next
			// to the edited copy.
			data = ObjectHelper.Clone(Value);
		}   
	}

	#endregion

	#region Methods

	private async Task<IEnumerable<UserRole>> LoadRolesByIds(IEnumerable<string> ids)
	{
		// Resolves the stored role identifiers for display, all of them.
		var query    = Core.Models.Technical.Query.QueryObject.CreateNew()
												.AddFilter(nameof(UserRole.Identifier)   , ids,Core.Models.Technical.Query.FilterType.In);
		return await roleService.Get(query);
	}

	private async Task<IEnumerable<UserRole>> SearchUserRole(string input) 
	{
		// With empty input no filter is added, so the picker shows the first ten entries.
		var query = Core.Models.Technical.Query.QueryObject.CreateNew()
												.AddLimit(10);

		if (!string.IsNullOrEmpty(input))
			query.AddFilter(nameof(UserRole.Name), input, Core.Models.Technical.Query.FilterType.FullTextSearch);
		return await roleService.Get(query);
	}

	private async Task<IEnumerable<UserRelationshipType>> LoadRelationshipTypeByIds(IEnumerable<int> ids)
	{
		var query    = Core.Models.Technical.Query.QueryObject.CreateNew()
												.AddFilter(nameof(UserRelationshipType.EntryId)   , ids,Core.Models.Technical.Query.FilterType.In);
		return await relationshipTypeService.Get(query);
	}

	private async Task<IEnumerable<UserRelationshipType>> SearchRelationshipType(string input) 
	{
		var query = Core.Models.Technical.Query.QueryObject.CreateNew()
												.AddLimit(10);

		if (!string.IsNullOrEmpty(input))
			query.AddFilter(nameof(UserRelationshipType.Name), input, Core.Models.Technical.Query.FilterType.FullTextSearch);
		return await relationshipTypeService.Get(query);
	}

	private async Task SaveOperation()
	{
		await operationForm.Validate();
		if (operationForm.IsValid)
		{
			var success = false;
			// In viewing mode neither branch runs, success stays false and the dialog remains
			// open.
			if (IsCreating)
			{
				// Create counts as successful whenever it returns a non-null result.
				success = await operationService.Create(data, response => DefaultErrorProvider.ShowDefaultCreateSuccessMessage(response, popupService)) != null;
			}
			else if(IsEditing)
			{
				// Update receives the id and the untouched original alongside the edited data.
				success = await operationService.Update(Value.EntryId, Value,data, null, null, response => DefaultErrorProvider.ShowDefaultEditSuccessMessage(response, popupService));
			}
			// The close is skipped when no dialog instance was cascaded.
			if(success)            
				MudDialog?.Close();
		}
		else
		{
			// An invalid form only raises an error toast; nothing is sent and the dialog stays
			// open.
			popupService.ShowToast<CoreLanguageModel>(ToastType.Error, x => x.General.FormValidationErrorMessage);
		}
	}

	#endregion
}
