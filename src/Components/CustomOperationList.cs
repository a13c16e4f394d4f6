/*
 * Renders a paged, sortable grid of custom operations with a toolbar, a collapsible filter panel,
 * composite columns and per-row view, edit and delete buttons. The grid asks for rows and totals
 * through ReadFilteredData and ReadFilteredDataCount. Both pass the grid's query through
 * AddFilter, so the filter fields set by the panel controls narrow every request. Each filter
 * control stores its value in a private field and then calls RefreshData on the captured grid
 * reference. The dialog and delete paths reload the current page when they finish. Plugins loaded
 * in OnInitialized add extra filter fields, extra targets-column content and extra data on each
 * loaded page.
 */
using Velranex.Core.Interfaces.Plugin;
using Velranex.Core.Interfaces.Services;
using Velranex.Core.Models.General.Popup;
using Velranex.Core.Models.Language;
using Velranex.Core.Models.Technical.Query;
using Velranex.Core.Models.UI;
using Velranex.Core.Models.User;
using Velranex.Core.Models.UserRelationship;
using Velranex.Core.Shared.General;
using Velranex.Core.Shared.UI;
using Velranex.Core.Views.Components.Base;
using Velranex.Core.Views.Components.DataGrid;
using Velranex.Core.Views.Components.General;
using Velranex.Core.Views.Components.General.EnumSelect;
using Velranex.Core.Views.Plugin;
using Velranex.Core.Views.Plugin.DataGrid;
using Velranex.Core.Views.ViewLogic;
using Velranex.CustomOperation.Interfaces;
using Velranex.CustomOperation.Models.Languages;
using Velranex.CustomOperation.Models.UI;
using Velranex.CustomOperation.Shared;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using MudBlazor;
using System.Linq.Expressions;
using Data = Velranex.CustomOperation.Models.CustomOperation;

namespace Velranex.CustomOperation.Views.Components;

/// <summary>
/// The whole view is built by hand with RenderTreeBuilder rather than markup, so every component,
/// attribute and child fragment carries an explicit sequence number that Blazor uses to diff one
/// render against the next.
/// </summary>
public class CustomOperationList : UiElement
{
    /// <summary>
    /// Assigned by the component reference capture at the end of BuildRenderTree, so it holds
    /// nothing until the grid has been created. The lambdas that call it belong to buttons, filter
    /// controls and data callbacks that live inside that grid.
    /// </summary>
    private IDataGrid<Data> dataGrid = null!;

    /// <summary>
    /// The filter fields are written by the panel controls and read by AddFilter on every page and
    /// count request. A null value, or an empty string for the text fields, leaves that condition
    /// out of the query.
    /// </summary>
    private string? filterSystemActionType;
    private string? filterUiActionType;
    private ScopeType? filterScopeType;
    /// <summary>
    /// Holds the role Identifier chosen in the role autocomplete, because its ValuePropertySelector
    /// returns Identifier rather than the displayed name.
    /// </summary>
    private string? filterRoleId;
    /// <summary>
    /// No built-in control writes this field; only the SelectElementIdChanged callbacks handed to
    /// the filter plugins set it.
    /// </summary>
    private int? filterTagId;
    /// <summary>
    /// Holds the EntryId of the chosen relationship type, as picked by the relationship
    /// autocomplete's value selector.
    /// </summary>
    private int? filterRelationId;
    private string? filterShortName;
    private string? filterName;
    private UIDisplayType? filterDisplayType;

    /// <summary>
    /// Emits a single DataGrid keyed by EntryId and passes it the data callbacks, paging and
    /// styling options, and four render fragments: toolbar, columns, row actions and the reference
    /// capture. Sequence numbers must stay unique and stable within each builder, because Blazor
    /// matches frames across renders by them. When you add an attribute, give it a new number
    /// rather than renumbering neighbours.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<DataGrid<Data, int>>(0);
        builder.AddAttribute(1, "Header", localization.GetString<CustomOperationLanguageModel>(x => x.Components.CustomOperationManager.CustomOperation));
        builder.AddAttribute(2, "KeySelector", (Expression<Func<Data, int>>)(x => x.EntryId));
        // The grid supplies a filter dictionary, a sort pair and two integers, and all four are
        // handed unchanged to QueryObject.FromBasicParts. ReadFilteredData then adds this
        // component's own filter fields to the resulting query.
        builder.AddAttribute(3, "DataSource", new Func<Dictionary<string, IEnumerable<(string, string)>>, (string, string), int, int, Task<IEnumerable<Data>>>(
            (f, s, o, l) => ReadFilteredData(QueryObject.FromBasicParts(f, s, o, l))));
        // Until the user picks a sort, rows arrive in descending EntryId order.
        builder.AddAttribute(4, "DefaultSorting", ((Expression<Func<Data, object>>)(x => x.EntryId), SortDirection.Descending));
        builder.AddAttribute(5, "PageSizeOptions", new[] { 10, 50, 70, 100 });
        // The count callback gets only the grid's filter dictionary, so the total ignores paging
        // but applies the same AddFilter conditions as the page query. Page data and total
        // therefore agree.
        builder.AddAttribute(6, "FilteredItemsCount", new Func<Dictionary<string, IEnumerable<(string, string)>>, Task<int>>(
            f => ReadFilteredDataCount(QueryObject.FromBasicParts(f))));
        builder.AddAttribute(7, "MultiSelection", false);
        builder.AddAttribute(8, "Class", "mt-3");
        builder.AddAttribute(9, "UserPreferenceStorageKey", "CustomOperationListDataGrid");
        builder.AddAttribute(10, "Striped", true);

        // The toolbar holds two parts: a button row (refresh, and create when allowed) and an
        // expansion panel with three filter cards, Action, Targets and Display data.
        builder.AddAttribute(11, "DataGridToolBarContent", (RenderFragment)(toolBar =>
        {
            toolBar.OpenComponent<MudGrid>(12);
            toolBar.AddAttribute(13, "ChildContent", (RenderFragment)(grid =>
            {
                grid.OpenComponent<MudItem>(14);
                grid.AddAttribute(15, "xs", 12);
                grid.AddAttribute(16, "ChildContent", (RenderFragment)(item =>
                {
                    item.OpenComponent<MudIconButton>(17);
                    item.AddAttribute(18, "Variant", Variant.Filled);
                    item.AddAttribute(19, "Color", Color.Primary);
                    item.AddAttribute(20, "DisableElevation", true);
                    item.AddAttribute(21, "Icon", "<path d=\"M0 0h24v24H0z\" fill=\"none\"/><path d=\"M17.65 6.35C16.2 4.9 14.21 4 12 4c-4.42 0-7.99 3.58-7.99 8s3.57 8 7.99 8c3.73 0 6.84-2.55 7.73-6h-2.08c-.82 2.33-3.04 4-5.65 4-3.31 0-6-2.69-6-6s2.69-6 6-6c1.66 0 3.14.69 4.22 1.78L13 11h7V4l-2.35 2.35z\"/>");
                    // Manual refresh: it reloads the grid's current page without changing any
                    // filter field.
                    item.AddAttribute(22, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => dataGrid.RefreshPageData()));
                    item.CloseComponent();

                    // The create button is rendered only while the UI settings allow
                    // UiOperation.Create. The check runs on each render, so a change in settings
                    // shows up the next time the toolbar renders.
                    if (IsOperationAvailable<CustomOperationUiSettingsModel>(x => x.CustomOperationManager?.Operations, UiOperation.Create))
                    {
                        item.OpenComponent<MudIconButton>(23);
                        item.AddAttribute(24, "Variant", Variant.Filled);
                        item.AddAttribute(25, "Class", "ml-2");
                        item.AddAttribute(26, "Color", Color.Tertiary);
                        item.AddAttribute(27, "DisableElevation", true);
                        item.AddAttribute(28, "Icon", "<path d=\"M0 0h24v24H0z\" fill=\"none\"/><path d=\"M19 13h-6v6h-2v-6H5v-2h6V5h2v6h6v2z\"/>");
                        // The only call that opens the dialog with a null Value, and it does so
                        // with IsEditable set to true.
                        item.AddAttribute(29, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => OpenDialog(null, true)));
                        item.CloseComponent();
                    }
                }));
                grid.CloseComponent();
            }));
            toolBar.CloseComponent();

            // The filter cards sit inside a collapsible panel, so their controls are rendered only
            // as part of this panel's content.
            toolBar.OpenComponent<MudExpansionPanel>(31);
            toolBar.AddAttribute(32, "Text", localization.GetString<CoreLanguageModel>(x => x.Filtering.Filter));
            toolBar.AddAttribute(33, "Icon", "<path d=\"M0 0h24v24H0z\" fill=\"none\"/><path d=\"M15 7.5V2H9v5.5l3 3 3-3zM7.5 9H2v6h5.5l3-3-3-3zM9 16.5V22h6v-5.5l-3-3-3 3zM16.5 9l-3 3 3 3H22V9h-5.5z\"/>");
            toolBar.AddAttribute(34, "DisableGutters", true);
            toolBar.AddAttribute(35, "Dense", true);
            toolBar.AddAttribute(36, "Class", "mt-2");
            toolBar.AddAttribute(37, "ChildContent", (RenderFragment)(panel =>
            {
                panel.OpenComponent<MudCard>(38);
                panel.AddAttribute(39, "Class", "mt-3");
                panel.AddAttribute(40, "ChildContent", (RenderFragment)(card =>
                {
                    card.OpenComponent<MudCardHeader>(41);
                    card.AddAttribute(42, "Class", "mud-theme-primary");
                    card.AddAttribute(43, "ChildContent", (RenderFragment)(header =>
                    {
                        header.AddContent(44, localization.GetString<CustomOperationLanguageModel>(x => x.Components.CustomOperationManager.Action));
                    }));
                    card.CloseComponent();

                    card.OpenComponent<MudCardContent>(46);
                    card.AddAttribute(47, "ChildContent", (RenderFragment)(content =>
                    {
                        content.OpenComponent<MudGrid>(48);
                        content.AddAttribute(49, "ChildContent", (RenderFragment)(grid =>
                        {
                            grid.OpenComponent<MudItem>(50);
                            grid.AddAttribute(51, "xs", 12);
                            grid.AddAttribute(52, "sm", 6);
                            grid.AddAttribute(53, "md", 4);
                            grid.AddAttribute(54, "ChildContent", (RenderFragment)(item =>
                            {
                                item.OpenComponent<MudTextField<string>>(55);
                                item.AddAttribute(56, "Label", localization.GetString<CustomOperationLanguageModel>(x => x.Components.CustomOperationManager.SystemActionType));
                                // MudBlazor waits 500 ms after the last keystroke before raising
                                // ValueChanged. Without this, every character typed would trigger
                                // a new page and count query.
                                item.AddAttribute(57, "DebounceInterval", 500d);
                                item.AddAttribute(58, "Value", filterSystemActionType);
                                // The field is written before RefreshData, because the refresh
                                // makes the grid call DataSource and FilteredItemsCount again, and
                                // those reach AddFilter, which reads this field. Clearing the
                                // field sets it to null or empty, which removes the condition.
                                item.AddAttribute(59, "ValueChanged", EventCallback.Factory.Create<string>(this, (string v) => { filterSystemActionType = v; dataGrid.RefreshData(); }));
                                item.AddAttribute(60, "Clearable", true);
                                item.AddAttribute(61, "Margin", Margin.Dense);
                                item.AddAttribute(62, "Variant", Variant.Outlined);
                                item.CloseComponent();
                            }));
                            grid.CloseComponent();

                            grid.OpenComponent<MudItem>(64);
                            grid.AddAttribute(65, "xs", 12);
                            grid.AddAttribute(66, "sm", 6);
                            grid.AddAttribute(67, "md", 4);
                            grid.AddAttribute(68, "ChildContent", (RenderFragment)(item =>
                            {
                                item.OpenComponent<MudTextField<string>>(69);
                                item.AddAttribute(70, "Label", localization.GetString<CustomOperationLanguageModel>(x => x.Components.CustomOperationManager.UiActionType));
                                item.AddAttribute(71, "DebounceInterval", 500d);
                                item.AddAttribute(72, "Value", filterUiActionType);
                                // Same pattern as the system action field: store first, then
                                // refresh, so AddFilter sees the new value on the next query.
                                item.AddAttribute(73, "ValueChanged", EventCallback.Factory.Create<string>(this, (string v) => { filterUiActionType = v; dataGrid.RefreshData(); }));
                                item.AddAttribute(74, "Clearable", true);
                                item.AddAttribute(75, "Margin", Margin.Dense);
                                item.AddAttribute(76, "Variant", Variant.Outlined);
                                item.CloseComponent();
                            }));
                            grid.CloseComponent();
                        }));
                        content.CloseComponent();
                    }));
                    card.CloseComponent();
                }));
                panel.CloseComponent();

                panel.OpenComponent<MudCard>(78);
                panel.AddAttribute(79, "Class", "mt-3");
                panel.AddAttribute(80, "ChildContent", (RenderFragment)(card =>
                {
                    card.OpenComponent<MudCardHeader>(81);
                    card.AddAttribute(82, "Class", "mud-theme-primary");
                    card.AddAttribute(83, "ChildContent", (RenderFragment)(header =>
                    {
                        header.AddContent(84, localization.GetString<CustomOperationLanguageModel>(x => x.Components.CustomOperationManager.Targets));
                    }));
                    card.CloseComponent();

                    card.OpenComponent<MudCardContent>(86);
                    card.AddAttribute(87, "ChildContent", (RenderFragment)(content =>
                    {
                        content.OpenComponent<MudGrid>(88);
                        content.AddAttribute(89, "ChildContent", (RenderFragment)(grid =>
                        {
                            grid.OpenComponent<MudItem>(90);
                            grid.AddAttribute(91, "xs", 12);
                            grid.AddAttribute(92, "sm", 6);
                            grid.AddAttribute(93, "md", 4);
                            grid.AddAttribute(94, "ChildContent", (RenderFragment)(item =>
                            {
                                // This is a nullable enum select, so choosing no value stores null
                                // in filterScopeType and AddFilter skips the scope condition.
                                item.OpenComponent<NullableEnumSelect<ScopeType, CustomOperationLanguageModel>>(95);
                                item.AddAttribute(96, "Label", localization.GetString<CustomOperationLanguageModel>(x => x.Components.CustomOperationManager.Scope));
                                item.AddAttribute(97, "SelectedValue", filterScopeType);
                                item.AddAttribute(98, "SelectedValueChanged", EventCallback.Factory.Create<ScopeType?>(this, (ScopeType? v) => { filterScopeType = v; dataGrid.RefreshData(); }));
                                item.AddAttribute(99, "Margin", Margin.Dense);
                                item.AddAttribute(100, "Variant", Variant.Outlined);
                                item.CloseComponent();
                            }));
                            grid.CloseComponent();

                            grid.OpenComponent<MudItem>(102);
                            grid.AddAttribute(103, "xs", 12);
                            grid.AddAttribute(104, "sm", 6);
                            grid.AddAttribute(105, "md", 4);
                            grid.AddAttribute(106, "ChildContent", (RenderFragment)(item =>
                            {
                                // Each role is shown by its localized Name but bound by
                                // Identifier, so filterRoleId ends up holding the identifier that
                                // AddFilter matches against Roles. A null role renders as null
                                // text, and a role whose name lookup yields null renders as an
                                // empty string.
                                item.OpenComponent<Autocomplete<string, UserRole>>(107);
                                item.AddAttribute(108, "ValuePropertySelector", new Func<UserRole, string>(x => x.Identifier));
                                item.AddAttribute(109, "ToStringFunc", new Func<UserRole, string?>(e => e is null ? null : localization.GetString(e.Name) ?? string.Empty));
                                item.AddAttribute(110, "SelectionMode", VelranexSelectionMode.SingleSelection);
                                // SearchUserRole returns at most 10 roles per keystroke search, so
                                // the list never offers more than ten choices at once.
                                item.AddAttribute(111, "SearchFunc", new Func<string, Task<IEnumerable<UserRole>>>(SearchUserRole));
                                item.AddAttribute(112, "SelectedValue", filterRoleId);
                                item.AddAttribute(113, "SelectedValueChanged", EventCallback.Factory.Create<string>(this, (string v) => { filterRoleId = v; dataGrid.RefreshData(); }));
                                item.AddAttribute(114, "Variant", Variant.Outlined);
                                item.AddAttribute(115, "Margin", Margin.Dense);
                                item.AddAttribute(116, "Clearable", true);
                                item.AddAttribute(117, "Label", localization.GetString<CustomOperationLanguageModel>(x => x.Components.CustomOperationManager.Roles));
                                item.CloseComponent();
                            }));
                            grid.CloseComponent();

                            grid.OpenComponent<MudItem>(119);
                            grid.AddAttribute(120, "xs", 12);
                            grid.AddAttribute(121, "sm", 6);
                            grid.AddAttribute(122, "md", 4);
                            grid.AddAttribute(123, "ChildContent", (RenderFragment)(item =>
                            {
                                // Works like the role autocomplete, but the bound value is the
                                // relationship type's nullable EntryId, which lands in
                                // filterRelationId and is matched against RelationshipTypeIds.
                                item.OpenComponent<Autocomplete<int?, UserRelationshipType>>(124);
                                item.AddAttribute(125, "ValuePropertySelector", new Func<UserRelationshipType, int?>(x => x.EntryId));
                                item.AddAttribute(126, "ToStringFunc", new Func<UserRelationshipType, string?>(e => e is null ? null : localization.GetString(e.Name) ?? string.Empty));
                                item.AddAttribute(127, "SelectionMode", VelranexSelectionMode.SingleSelection);
                                item.AddAttribute(128, "SearchFunc", new Func<string, Task<IEnumerable<UserRelationshipType>>>(SearchUserRelation));
                                item.AddAttribute(129, "SelectedValue", filterRelationId);
                                item.AddAttribute(130, "SelectedValueChanged", EventCallback.Factory.Create<int?>(this, (int? v) => { filterRelationId = v; dataGrid.RefreshData(); }));
                                item.AddAttribute(131, "Variant", Variant.Outlined);
                                item.AddAttribute(132, "Margin", Margin.Dense);
                                item.AddAttribute(133, "Clearable", true);
                                item.AddAttribute(134, "Label", localization.GetString<CustomOperationLanguageModel>(x => x.Components.CustomOperationManager.RelationshipTypeIds));
                                item.CloseComponent();
                            }));
                            grid.CloseComponent();

                            // Every filter plugin gets a callback that writes the same filterTagId
                            // field, so all plugins drive one tag filter and whichever fires last
                            // wins. The callback is reassigned on every render of this fragment.
                            foreach (var plugin in filterPlugins)
                            {
                                plugin.SelectElementIdChanged = EventCallback.Factory.Create<int?>(this, (int? x) => { filterTagId = x; dataGrid.RefreshData(); });

                                grid.OpenComponent<MudItem>(135);
                                grid.AddAttribute(136, "xs", 12);
                                grid.AddAttribute(137, "sm", 6);
                                grid.AddAttribute(138, "md", 4);
                                grid.AddAttribute(139, "ChildContent", (RenderFragment)(item =>
                                {
                                    // The plugin renders its own field from the current
                                    // filterTagId, so a value set by one plugin is passed back to
                                    // every plugin field on the next render.
                                    item.AddContent(140, plugin.FilterFieldRenderer(filterTagId));
                                }));
                                grid.CloseComponent();
                            }
                        }));
                        content.CloseComponent();
                    }));
                    card.CloseComponent();
                }));
                panel.CloseComponent();

                panel.OpenComponent<MudCard>(142);
                panel.AddAttribute(143, "Class", "mt-3");
                panel.AddAttribute(144, "ChildContent", (RenderFragment)(card =>
                {
                    card.OpenComponent<MudCardHeader>(145);
                    card.AddAttribute(146, "Class", "mud-theme-primary");
                    card.AddAttribute(147, "ChildContent", (RenderFragment)(header =>
                    {
                        header.AddContent(148, localization.GetString<CustomOperationLanguageModel>(x => x.Components.CustomOperationManager.DisplayData));
                    }));
                    card.CloseComponent();

                    card.OpenComponent<MudCardContent>(150);
                    card.AddAttribute(151, "ChildContent", (RenderFragment)(content =>
                    {
                        content.OpenComponent<MudGrid>(152);
                        content.AddAttribute(153, "ChildContent", (RenderFragment)(grid =>
                        {
                            grid.OpenComponent<MudItem>(154);
                            grid.AddAttribute(155, "xs", 12);
                            grid.AddAttribute(156, "sm", 6);
                            grid.AddAttribute(157, "md", 4);
                            grid.AddAttribute(158, "ChildContent", (RenderFragment)(item =>
                            {
                                item.OpenComponent<MudTextField<string>>(159);
                                item.AddAttribute(160, "Label", localization.GetString<CustomOperationLanguageModel>(x => x.Components.CustomOperationManager.ShortName));
                                item.AddAttribute(161, "DebounceInterval", 500d);
                                item.AddAttribute(162, "Value", filterShortName);
                                item.AddAttribute(163, "ValueChanged", EventCallback.Factory.Create<string>(this, (string v) => { filterShortName = v; dataGrid.RefreshData(); }));
                                item.AddAttribute(164, "Clearable", true);
                                item.AddAttribute(165, "Margin", Margin.Dense);
                                item.AddAttribute(166, "Variant", Variant.Outlined);
                                item.CloseComponent();
                            }));
                            grid.CloseComponent();

                            grid.OpenComponent<MudItem>(168);
                            grid.AddAttribute(169, "xs", 12);
                            grid.AddAttribute(170, "sm", 6);
                            grid.AddAttribute(171, "md", 4);
                            grid.AddAttribute(172, "ChildContent", (RenderFragment)(item =>
                            {
                                item.OpenComponent<MudTextField<string>>(173);
                                item.AddAttribute(174, "Label", localization.GetString<CustomOperationLanguageModel>(x => x.Components.CustomOperationManager.Name));
                                item.AddAttribute(175, "DebounceInterval", 500d);
                                item.AddAttribute(176, "Value", filterName);
                                item.AddAttribute(177, "ValueChanged", EventCallback.Factory.Create<string>(this, (string v) => { filterName = v; dataGrid.RefreshData(); }));
                                item.AddAttribute(178, "Clearable", true);
                                item.AddAttribute(179, "Margin", Margin.Dense);
                                item.AddAttribute(180, "Variant", Variant.Outlined);
                                item.CloseComponent();
                            }));
                            grid.CloseComponent();

                            grid.OpenComponent<MudItem>(182);
                            grid.AddAttribute(183, "xs", 12);
                            grid.AddAttribute(184, "sm", 6);
                            grid.AddAttribute(185, "md", 4);
                            grid.AddAttribute(186, "ChildContent", (RenderFragment)(item =>
                            {
                                // A null selection clears the display-type condition. The enum
                                // labels come from the core language model, while the field label
                                // comes from this module's model.
                                item.OpenComponent<NullableEnumSelect<UIDisplayType, CoreLanguageModel>>(187);
                                item.AddAttribute(188, "Label", localization.GetString<CustomOperationLanguageModel>(x => x.Components.CustomOperationManager.DisplayType));
                                item.AddAttribute(189, "SelectedValue", filterDisplayType);
                                item.AddAttribute(190, "SelectedValueChanged", EventCallback.Factory.Create<UIDisplayType?>(this, (UIDisplayType? v) => { filterDisplayType = v; dataGrid.RefreshData(); }));
                                item.AddAttribute(191, "Margin", Margin.Dense);
                                item.AddAttribute(192, "Variant", Variant.Outlined);
                                item.CloseComponent();
                            }));
                            grid.CloseComponent();
                        }));
                        content.CloseComponent();
                    }));
                    card.CloseComponent();
                }));
                panel.CloseComponent();
            }));
            toolBar.CloseComponent();
        }));

        // Five columns are built here. Each column's Data expression is what the grid binds for
        // sorting and filtering, while the CellTemplate decides what is shown, and the two can
        // differ.
        builder.AddAttribute(193, "DataGridColumns", (RenderFragment)(columns =>
        {
            columns.OpenComponent<DataGridColumn<Data>>(194);
            columns.AddAttribute(195, "Data", (Expression<Func<Data, object>>)(x => x.EntryId));
            columns.AddAttribute(196, "Title", localization.GetString<CustomOperationLanguageModel>(x => x.Components.CustomOperationManager.Identifier));
            // The identifier column shows EntryId in bold at h6 size.
            columns.AddAttribute(197, "CellTemplate", (RenderFragment<Data>)(context => cell =>
            {
                cell.OpenComponent<MudText>(198);
                cell.AddAttribute(199, "Typo", Typo.h6);
                cell.AddAttribute(200, "ChildContent", (RenderFragment)(text =>
                {
                    text.OpenElement(201, "b");
                    text.AddContent(202, context.EntryId);
                    text.CloseElement();
                }));
                cell.CloseComponent();
            }));
            columns.CloseComponent();

            columns.OpenComponent<DataGridColumn<Data>>(204);
            // The column binds ActionId, but its cell shows both the system action id and the UI
            // action type.
            columns.AddAttribute(205, "Data", (Expression<Func<Data, object>>)(x => x.ActionId));
            columns.AddAttribute(206, "Title", localization.GetString<CustomOperationLanguageModel>(x => x.Components.CustomOperationManager.Action));
            columns.AddAttribute(207, "CellTemplate", (RenderFragment<Data>)(context => cell =>
            {
                cell.OpenComponent<VelranexIconText>(208);
                cell.AddAttribute(209, "Value", context.ActionId);
                cell.AddAttribute(210, "Icon", "<g><rect fill=\"none\" height=\"24\" width=\"24\"/></g><g><g><path d=\"M20,3H4C2.89,3,2,3.89,2,5v12c0,1.1,0.89,2,2,2h4v2h8v-2h4c1.1,0,2-0.9,2-2V5C22,3.89,21.1,3,20,3z M20,17H4V5h16V17z\"/><rect height=\"1.5\" width=\"8\" x=\"6\" y=\"8.25\"/><polygon points=\"16.5,9.75 18,9.75 18,8.25 16.5,8.25 16.5,7 15,7 15,11 16.5,11\"/><rect height=\"1.5\" width=\"8\" x=\"10\" y=\"12.25\"/><polygon points=\"7.5,15 9,15 9,11 7.5,11 7.5,12.25 6,12.25 6,13.75 7.5,13.75\"/></g></g>");
                cell.AddAttribute(211, "Title", localization.GetString<CustomOperationLanguageModel>(x => x.Components.CustomOperationManager.SystemActionType));
                cell.CloseComponent();

                cell.OpenComponent<VelranexIconText>(213);
                cell.AddAttribute(214, "Value", context.UiActionType);
                cell.AddAttribute(215, "Icon", "<path d=\"M0 0h24v24H0V0z\" fill=\"none\"/><path d=\"M23 11.01L18 11c-.55 0-1 .45-1 1v9c0 .55.45 1 1 1h5c.55 0 1-.45 1-1v-9c0-.55-.45-.99-1-.99zM23 20h-5v-7h5v7zM20 2H2C.89 2 0 2.89 0 4v12c0 1.1.89 2 2 2h7v2H7v2h8v-2h-2v-2h2v-2H2V4h18v5h2V4c0-1.11-.9-2-2-2zm-8.03 7L11 6l-.97 3H7l2.47 1.76-.94 2.91 2.47-1.8 2.47 1.8-.94-2.91L15 9h-3.03z\"/>");
                cell.AddAttribute(216, "Title", localization.GetString<CustomOperationLanguageModel>(x => x.Components.CustomOperationManager.UiActionType));
                cell.AddAttribute(217, "HideIfValueNull", true);
                cell.CloseComponent();
            }));
            columns.CloseComponent();

            columns.OpenComponent<DataGridColumn<Data>>(219);
            // The column binds Roles, while the cell stacks scope, role names, allowed and
            // excluded relationship types, the age range, the student-id requirement and any
            // plugin content.
            columns.AddAttribute(220, "Data", (Expression<Func<Data, object>>)(x => x.Roles));
            columns.AddAttribute(221, "Title", localization.GetString<CustomOperationLanguageModel>(x => x.Components.CustomOperationManager.Targets));
            columns.AddAttribute(222, "CellTemplate", (RenderFragment<Data>)(context => cell =>
            {
                cell.OpenComponent<VelranexIconText>(223);
                // Scope is converted to text through this module's language model with
                // GetEnumAsString, so the text follows the current localization.
                cell.AddAttribute(224, "Value", localization.GetEnumAsString<CustomOperationLanguageModel, ScopeType>(context.Scope));
                cell.AddAttribute(225, "Icon", "<path d=\"M0 0h24v24H0V0zm24 24H0V0h24v24z\" fill=\"none\"/><path d=\"M23 15h-2v2h2v-2zm0-4h-2v2h2v-2zm0 8h-2v2c1 0 2-1 2-2zM15 3h-2v2h2V3zm8 4h-2v2h2V7zm-2-4v2h2c0-1-1-2-2-2zM3 21h8v-6H1v4c0 1.1.9 2 2 2zM3 7H1v2h2V7zm12 12h-2v2h2v-2zm4-16h-2v2h2V3zm0 16h-2v2h2v-2zM3 3C2 3 1 4 1 5h2V3zm0 8H1v2h2v-2zm8-8H9v2h2V3zM7 3H5v2h2V3z\"/>");
                cell.AddAttribute(226, "Title", localization.GetString<CustomOperationLanguageModel>(x => x.Components.CustomOperationManager.Scope));
                cell.CloseComponent();

                cell.OpenComponent<VelranexIconText>(228);
                // GetUserRolesOrIdentifier replaces each role identifier with its localized name
                // when a matching UserRole is loaded. For example, Roles ["a","b"] with only "a"
                // loaded produces "name of a, b". A null Roles list joins to an empty string.
                cell.AddAttribute(229, "Value", string.Join(", ", GetUserRolesOrIdentifier(context)));
                cell.AddAttribute(230, "Icon", "<path d=\"M0 0h24v24H0z\" fill=\"none\"/><path d=\"M21 5v14h2V5h-2zm-4 14h2V5h-2v14zM14 5H2c-.55 0-1 .45-1 1v12c0 .55.45 1 1 1h12c.55 0 1-.45 1-1V6c0-.55-.45-1-1-1zM8 7.75c1.24 0 2.25 1.01 2.25 2.25S9.24 12.25 8 12.25 5.75 11.24 5.75 10 6.76 7.75 8 7.75zM12.5 17h-9v-.75c0-1.5 3-2.25 4.5-2.25s4.5.75 4.5 2.25V17z\"/>");
                cell.AddAttribute(231, "Title", localization.GetString<CustomOperationLanguageModel>(x => x.Components.CustomOperationManager.Roles));
                cell.AddAttribute(232, "HideIfValueNull", true);
                cell.CloseComponent();

                cell.OpenComponent<VelranexIconText>(234);
                // Allowed and excluded relationship types go through the same GetRelationshipOrId
                // helper, each with its own pair of id list and loaded type list.
                cell.AddAttribute(235, "Value", string.Join(", ", GetRelationshipOrId(context.RelationshipTypeIds, context.RelationshipTypes)));
                cell.AddAttribute(236, "Icon", "<path d=\"M0 0h24v24H0z\" fill=\"none\"/><path d=\"M3.9 12c0-1.71 1.39-3.1 3.1-3.1h4V7H7c-2.76 0-5 2.24-5 5s2.24 5 5 5h4v-1.9H7c-1.71 0-3.1-1.39-3.1-3.1zM8 13h8v-2H8v2zm9-6h-4v1.9h4c1.71 0 3.1 1.39 3.1 3.1s-1.39 3.1-3.1 3.1h-4V17h4c2.76 0 5-2.24 5-5s-2.24-5-5-5z\"/>");
                cell.AddAttribute(237, "Title", localization.GetString<CustomOperationLanguageModel>(x => x.Components.CustomOperationManager.RelationshipTypeIds));
                cell.AddAttribute(238, "HideIfValueNull", true);
                cell.CloseComponent();

                cell.OpenComponent<VelranexIconText>(240);
                cell.AddAttribute(241, "Value", string.Join(", ", GetRelationshipOrId(context.NoRelationshipTypeIds, context.NoRelationshipTypes)));
                cell.AddAttribute(242, "Icon", "<path d=\"M0 0h24v24H0V0z\" fill=\"none\"/><path d=\"M17 7h-4v1.9h4c1.71 0 3.1 1.39 3.1 3.1 0 1.43-.98 2.63-2.31 2.98l1.46 1.46C20.88 15.61 22 13.95 22 12c0-2.76-2.24-5-5-5zm-1 4h-2.19l2 2H16zM2 4.27l3.11 3.11C3.29 8.12 2 9.91 2 12c0 2.76 2.24 5 5 5h4v-1.9H7c-1.71 0-3.1-1.39-3.1-3.1 0-1.59 1.21-2.9 2.76-3.07L8.73 11H8v2h2.73L13 15.27V17h1.73l4.01 4L20 19.74 3.27 3 2 4.27z\"/><path d=\"M0 24V0\" fill=\"none\"/>");
                cell.AddAttribute(243, "Title", localization.GetString<CustomOperationLanguageModel>(x => x.Components.CustomOperationManager.NoRelationshipTypeIds));
                cell.AddAttribute(244, "HideIfValueNull", true);
                cell.CloseComponent();

                // The line appears when either bound is set. A missing bound interpolates as empty
                // text, so a minimum of 18 with no maximum renders "18 - ", and a maximum of 65
                // alone renders " - 65".
                if (context.MinimumPersonsAge.HasValue || context.MaximumPersonsAge.HasValue)
                {
                    cell.OpenComponent<VelranexIconText>(245);
                    cell.AddAttribute(246, "Value", $"{context.MinimumPersonsAge} - {context.MaximumPersonsAge}");
                    cell.AddAttribute(247, "Icon", "<g><rect fill=\"none\" height=\"24\" width=\"24\"/></g><g><path d=\"M19.94,9.06C19.5,5.73,16.57,3,13,3C9.47,3,6.57,5.61,6.08,9l-1.93,3.48C3.74,13.14,4.22,14,5,14h1l0,2c0,1.1,0.9,2,2,2h1 v3h7l0-4.68C18.62,15.07,20.35,12.24,19.94,9.06z M12.5,14c-0.41,0-0.74-0.33-0.74-0.74c0-0.41,0.33-0.73,0.74-0.73 c0.41,0,0.73,0.32,0.73,0.73C13.23,13.67,12.92,14,12.5,14z M14.26,9.68c-0.44,0.65-0.86,0.85-1.09,1.27 c-0.09,0.17-0.13,0.28-0.13,0.82h-1.06c0-0.29-0.04-0.75,0.18-1.16c0.28-0.51,0.83-0.81,1.14-1.26c0.33-0.47,0.15-1.36-0.8-1.36 c-0.62,0-0.92,0.47-1.05,0.86l-0.96-0.4C10.76,7.67,11.46,7,12.5,7c0.86,0,1.45,0.39,1.75,0.88C14.51,8.31,14.66,9.1,14.26,9.68z\"/></g>");
                    cell.AddAttribute(248, "Title", localization.GetString<CustomOperationLanguageModel>(x => x.Components.CustomOperationManager.AgeRange));
                    cell.CloseComponent();
                }

                // Only a true value adds the student-id line; any other value adds nothing.
                if (context.ValidStudentId == true)
                {
                    cell.OpenComponent<VelranexIconText>(249);
                    cell.AddAttribute(250, "Value", localization.GetString<CustomOperationLanguageModel>(x => x.Components.CustomOperationManager.MustValidStudentId));
                    cell.AddAttribute(251, "Icon", "<path d=\"M0 0h24v24H0z\" fill=\"none\"/><path d=\"M20 4H4c-1.11 0-1.99.89-1.99 2L2 18c0 1.11.89 2 2 2h16c1.11 0 2-.89 2-2V6c0-1.11-.89-2-2-2zm0 14H4v-6h16v6zm0-10H4V6h16v2z\"/>");
                    cell.CloseComponent();
                }

                // Each column plugin appends its rendered content for this row after the built-in
                // lines, in the order the plugin list returns them.
                foreach (var plugin in columnPlugins)
                {
                    cell.AddContent(252, plugin.ShowDataRenderer(context));
                }
            }));
            columns.CloseComponent();

            columns.OpenComponent<DataGridColumn<Data>>(254);
            columns.AddAttribute(255, "Data", (Expression<Func<Data, object>>)(x => x.Icon));
            columns.AddAttribute(256, "Title", localization.GetString<CustomOperationLanguageModel>(x => x.Components.CustomOperationManager.Icon));
            columns.AddAttribute(257, "CellTemplate", (RenderFragment<Data>)(context => cell =>
            {
                // No avatar is rendered when Icon is null, so the cell stays empty for operations
                // without an icon.
                if (context.Icon is not null)
                {
                    cell.OpenComponent<MudAvatar>(258);
                    cell.AddAttribute(259, "Color", Color.Secondary);
                    cell.AddAttribute(260, "Elevation", 2);
                    cell.AddAttribute(261, "Style", "width:70px; height:70px");
                    cell.AddAttribute(262, "ChildContent", (RenderFragment)(avatar =>
                    {
                        avatar.OpenComponent<MudIcon>(263);
                        avatar.AddAttribute(264, "Icon", context.Icon);
                        avatar.AddAttribute(265, "Style", "width:50px; height:50px");
                        avatar.AddAttribute(266, "Color", Color.Primary);
                        avatar.CloseComponent();
                    }));
                    cell.CloseComponent();
                }
            }));
            columns.CloseComponent();

            // The column binds DisplayType, while the cell shows short name, name, description,
            // display type and order number.
            columns.OpenComponent<DataGridColumn<Data>>(268);
            columns.AddAttribute(269, "Data", (Expression<Func<Data, object>>)(x => x.DisplayType));
            columns.AddAttribute(270, "Title", localization.GetString<CustomOperationLanguageModel>(x => x.Components.CustomOperationManager.DisplayData));
            columns.AddAttribute(271, "CellTemplate", (RenderFragment<Data>)(context => cell =>
            {
                cell.OpenComponent<VelranexIconText>(272);
                // ShortName, Name and Description are all passed through localization.GetString
                // before they are displayed, rather than shown as stored.
                cell.AddAttribute(273, "Value", localization.GetString(context.ShortName));
                cell.AddAttribute(274, "ValueTypo", Typo.h6);
                cell.AddAttribute(275, "Icon", "<g><rect fill=\"none\" height=\"24\" width=\"24\" x=\"0\"/></g><g><g><g><path d=\"M4,9h16v2H4V9z M4,13h10v2H4V13z\"/></g></g></g>");
                cell.AddAttribute(276, "IconSize", Size.Medium);
                cell.AddAttribute(277, "Title", localization.GetString<CustomOperationLanguageModel>(x => x.Components.CustomOperationManager.ShortName));
                cell.CloseComponent();

                cell.OpenComponent<VelranexIconText>(279);
                cell.AddAttribute(280, "Value", localization.GetString(context.Name));
                cell.AddAttribute(281, "ValueTypo", Typo.subtitle2);
                cell.AddAttribute(282, "Icon", "<path d=\"M0 0h24v24H0V0z\" fill=\"none\"/><path d=\"M5 4v3h5.5v12h3V7H19V4z\"/>");
                cell.AddAttribute(283, "IconSize", Size.Medium);
                cell.AddAttribute(284, "Title", localization.GetString<CustomOperationLanguageModel>(x => x.Components.CustomOperationManager.Name));
                cell.CloseComponent();

                cell.OpenComponent<VelranexIconText>(286);
                cell.AddAttribute(287, "Value", localization.GetString(context.Description));
                cell.AddAttribute(288, "Icon", "<path d=\"M0 0h24v24H0z\" fill=\"none\"/><path d=\"M20 4H4c-1.1 0-2 .9-2 2v12c0 1.1.9 2 2 2h16c1.1 0 2-.9 2-2V6c0-1.1-.9-2-2-2zM4 12h4v2H4v-2zm10 6H4v-2h10v2zm6 0h-4v-2h4v2zm0-4H10v-2h10v2z\"/>");
                cell.AddAttribute(289, "IconSize", Size.Small);
                cell.AddAttribute(290, "Title", localization.GetString<CustomOperationLanguageModel>(x => x.Components.CustomOperationManager.Description));
                cell.CloseComponent();

                cell.OpenComponent<VelranexIconText>(292);
                // The display type is converted to text through the core language model, matching
                // the labels of the display-type filter select.
                cell.AddAttribute(293, "Value", localization.GetEnumAsString<CoreLanguageModel, UIDisplayType>(context.DisplayType));
                cell.AddAttribute(294, "Icon", "<path d=\"M0 0h24v24H0z\" fill=\"none\"/><path d=\"M13 13v8h8v-8h-8zM3 21h8v-8H3v8zM3 3v8h8V3H3zm13.66-1.31L11 7.34 16.66 13l5.66-5.66-5.66-5.65z\"/>");
                cell.AddAttribute(295, "Title", localization.GetString<CustomOperationLanguageModel>(x => x.Components.CustomOperationManager.DisplayType));
                cell.CloseComponent();

                cell.OpenComponent<VelranexIconText>(297);
                cell.AddAttribute(298, "Value", context.OrderNumber.ToString());
                cell.AddAttribute(299, "Icon", "<path d=\"M0 0h24v24H0z\" fill=\"none\"/><path d=\"M3 18h6v-2H3v2zM3 6v2h18V6H3zm0 7h12v-2H3v2z\"/>");
                cell.AddAttribute(300, "Title", localization.GetString<CustomOperationLanguageModel>(x => x.Components.CustomOperationManager.OrderNumber));
                cell.CloseComponent();
            }));
            columns.CloseComponent();
        }));

        // Each row gets up to three buttons. Each button is rendered only when its UiOperation is
        // allowed in the CustomOperationManager settings, and this is checked once per row render.
        builder.AddAttribute(301, "DataGridRowActions", (RenderFragment<Data>)(context => actions =>
        {
            actions.OpenComponent<MudStack>(302);
            actions.AddAttribute(303, "Class", "my-1");
            actions.AddAttribute(304, "Spacing", 1);
            actions.AddAttribute(305, "Row", true);
            actions.AddAttribute(306, "ChildContent", (RenderFragment)(stack =>
            {
                if (IsOperationAvailable<CustomOperationUiSettingsModel>(x => x.CustomOperationManager?.Operations, UiOperation.View))
                {
                    stack.OpenComponent<MudIconButton>(307);
                    stack.AddAttribute(308, "Icon", "<path d=\"M0 0h24v24H0z\" fill=\"none\"/><path d=\"M12 4.5C7 4.5 2.73 7.61 1 12c1.73 4.39 6 7.5 11 7.5s9.27-3.11 11-7.5c-1.73-4.39-6-7.5-11-7.5zM12 17c-2.76 0-5-2.24-5-5s2.24-5 5-5 5 2.24 5 5-2.24 5-5 5zm0-8c-1.66 0-3 1.34-3 3s1.34 3 3 3 3-1.34 3-3-1.34-3-3-3z\"/>");
                    stack.AddAttribute(309, "Size", Size.Small);
                    stack.AddAttribute(310, "Color", Color.Success);
                    stack.AddAttribute(311, "Variant", Variant.Outlined);
                    stack.AddAttribute(312, "Title", localization.GetString<CoreLanguageModel>(x => x.General.View));
                    // Opens the dialog for this row with IsEditable left at its default of false,
                    // which is the only difference from the edit button below.
                    stack.AddAttribute(313, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => OpenDialog(context)));
                    stack.CloseComponent();
                }

                if (IsOperationAvailable<CustomOperationUiSettingsModel>(x => x.CustomOperationManager?.Operations, UiOperation.Edit))
                {
                    stack.OpenComponent<MudIconButton>(314);
                    stack.AddAttribute(315, "Icon", "<path d=\"M0 0h24v24H0z\" fill=\"none\"/><path d=\"M3 17.25V21h3.75L17.81 9.94l-3.75-3.75L3 17.25zM20.71 7.04c.39-.39.39-1.02 0-1.41l-2.34-2.34c-.39-.39-1.02-.39-1.41 0l-1.83 1.83 3.75 3.75 1.83-1.83z\"/>");
                    stack.AddAttribute(316, "Variant", Variant.Outlined);
                    stack.AddAttribute(317, "Color", Color.Info);
                    stack.AddAttribute(318, "Size", Size.Small);
                    stack.AddAttribute(319, "Title", localization.GetString<CoreLanguageModel>(x => x.General.Edit));
                    // Same dialog as view, but with isEditable true. OpenDialog reloads the page
                    // afterwards in both cases.
                    stack.AddAttribute(320, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => OpenDialog(context, true)));
                    stack.CloseComponent();
                }

                if (IsOperationAvailable<CustomOperationUiSettingsModel>(x => x.CustomOperationManager?.Operations, UiOperation.Delete))
                {
                    stack.OpenComponent<MudIconButton>(321);
                    stack.AddAttribute(322, "Icon", "<path d=\"M0 0h24v24H0z\" fill=\"none\"/><path d=\"M6 19c0 1.1.9 2 2 2h8c1.1 0 2-.9 2-2V7H6v12zM19 4h-3.5l-1-1h-5l-1 1H5v2h14V4z\"/>");
                    stack.AddAttribute(323, "Variant", Variant.Outlined);
                    stack.AddAttribute(324, "Color", Color.Error);
                    stack.AddAttribute(325, "Size", Size.Small);
                    stack.AddAttribute(326, "Title", localization.GetString<CoreLanguageModel>(x => x.General.Delete));
                    // Only the EntryId is passed on; Delete asks for confirmation before anything
                    // is removed.
                    stack.AddAttribute(327, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => Delete(context.EntryId)));
                    stack.CloseComponent();
                }
            }));
            actions.CloseComponent();
        }));

        // Captures the grid instance once it exists. The cast matches the DataGrid<Data, int>
        // opened at the top, and the field stores it as IDataGrid<Data>.
        builder.AddComponentReferenceCapture(328, value => dataGrid = (DataGrid<Data, int>)value);
        builder.CloseComponent();
    }

    #region Properties
    /// <summary>
    /// Selects the CustomOperationManager part of this module's UI settings, the same part whose
    /// Operations the IsOperationAvailable checks in this component read.
    /// </summary>
    public override Func<IReadOnlyDictionary<string, UiSettingsModel>, object?> UiSettingsSelector =>
        CreateUiSettingsSelector<CustomOperationUiSettingsModel>(x => x?.CustomOperationManager);

    /// <summary>
    /// Optional. When set, ReadFilteredData awaits each plugin in list order on every loaded page.
    /// When null, pages are returned as the service delivered them.
    /// </summary>
    [Parameter] public IReadOnlyList<IModelPlugin<Data>>? ModelPlugins { get; set; }

    #endregion

    #region Plugins

    /// <summary>
    /// Loads both plugin lists once, before the first render. A null result from the container
    /// becomes an empty list, so the render loops over the plugins need no null checks.
    /// </summary>
    protected override void OnInitialized()
    {
        base.OnInitialized();

        columnPlugins = UIPluginContainer.QueryUIPlugin<Data, UIShowDataPluginBase<Data>>() ?? new List<UIShowDataPluginBase<Data>>();

        filterPlugins = UIPluginContainer.QueryUIPlugin<Data, UIDataGridFilterFieldPluginBase<Data>>() ?? new List<UIDataGridFilterFieldPluginBase<Data>>();
    }

    /// <summary>
    /// Start as empty lists so the fields are not null even before OnInitialized assigns them.
    /// </summary>
    private IReadOnlyList<UIShowDataPluginBase<Data>> columnPlugins = new List<UIShowDataPluginBase<Data>>();
    private IReadOnlyList<UIDataGridFilterFieldPluginBase<Data>> filterPlugins = new List<UIDataGridFilterFieldPluginBase<Data>>();

    #endregion

    #region Filtering

    /// <summary>
    /// Adds the local filters, loads one page with its related data from the service, and then lets
    /// each model plugin add its data to the whole page before returning. An exception from the
    /// service or from a plugin propagates out of this method.
    /// </summary>
    private async Task<IEnumerable<Data>> ReadFilteredData(QueryObject query)
    {
        // The query is passed by reference, so the filters AddFilter adds are part of the same
        // query handed to GetWithData.
        AddFilter(ref query);
        var operations = await operationService.GetWithData(query);

        if (ModelPlugins != null)
        {
            foreach (var plugin in ModelPlugins)
            {
                await plugin.AddPluginDataToModel(operations);
            }
        }

        return operations;
    }

    /// <summary>
    /// Counts with the same AddFilter conditions as ReadFilteredData, so the total matches the
    /// filtered rows.
    /// </summary>
    private async Task<int> ReadFilteredDataCount(QueryObject query)
    {
        AddFilter(ref query);
        // The service's count result is cast to int before it is returned to the grid.
        return (int)await operationService.GetCount(query);
    }

    /// <summary>
    /// Adds at most one condition per filter field. Text fields are checked with IsNullOrEmpty, so
    /// a cleared box holding "" adds nothing, while id and enum fields are checked only for null.
    /// For example, filterName "ab" plus a scope selection adds a LIKE on Name and an ANY on Scope
    /// and nothing else.
    /// </summary>
    private void AddFilter(ref QueryObject query)
    {
        if (!string.IsNullOrEmpty(filterSystemActionType))
        {
            query.AddFilter(nameof(Data.ActionId), filterSystemActionType, FilterType.EQUAL);
        }

        if (!string.IsNullOrEmpty(filterUiActionType))
        {
            query.AddFilter(nameof(Data.UiActionType), filterUiActionType, FilterType.EQUAL);
        }

        if (filterScopeType != null)
        {
            // Scope and DisplayType use FilterType.ANY with the single selected enum value.
            query.AddFilter(nameof(Data.Scope), filterScopeType, FilterType.ANY);
        }

        if (filterRoleId != null)
        {
            // Roles is filtered with FilterType.CONTAINS, while the integer id lists below use
            // ARRAY_CONTAIN.
            query.AddFilter(nameof(Data.Roles), filterRoleId, FilterType.CONTAINS);
        }

        if (filterTagId != null)
        {
            // The tag id comes only from the filter plugins' callback and is matched against
            // TagIds.
            query.AddFilter(nameof(Data.TagIds), filterTagId, FilterType.ARRAY_CONTAIN);
        }

        if (filterRelationId != null)
        {
            query.AddFilter(nameof(Data.RelationshipTypeIds), filterRelationId, FilterType.ARRAY_CONTAIN);
        }

        // ShortName and Name use LIKE, while the two action fields above use EQUAL.
        if (!string.IsNullOrEmpty(filterShortName))
        {
            query.AddFilter(nameof(Data.ShortName), filterShortName, FilterType.LIKE);
        }

        if (!string.IsNullOrEmpty(filterName))
        {
            query.AddFilter(nameof(Data.Name), filterName, FilterType.LIKE);
        }

        if (filterDisplayType != null)
        {
            query.AddFilter(nameof(Data.DisplayType), filterDisplayType, FilterType.ANY);
        }
    }

    private void ChangedFilter(ref object? field, object? value)
    {
        field = value;

        dataGrid.RefreshData();
    }

    #endregion

    #region Services

    /// <summary>
    /// The two lookup services feed only the autocomplete searches. The operation service does the
    /// reads, counts and deletes, and the popup service handles dialogs and messages.
    /// </summary>
    [Inject] private IUserRelationshipTypeService userRelationTypeService { get; set; } = null!;
    [Inject] private IUserRoleService userRoleService { get; set; } = null!;
    [Inject] private ICustomOperationService operationService { get; set; } = null!;
    [Inject] private PopupService popupService { get; set; } = null!;
    [Inject] private ILocalizationService localization { get; set; } = null!;

    #endregion

    #region Search

    /// <summary>
    /// Builds a query limited to 10 results. Empty or null input skips the name condition, so the
    /// autocomplete gets up to 10 roles with no name filter.
    /// </summary>
    private async Task<IEnumerable<UserRole>> SearchUserRole(string input)
    {
        var filters = QueryObject.CreateNew()
                                 .AddLimit(10);

        if (!string.IsNullOrEmpty(input))
        {
            filters.AddFilter(nameof(UserRole.Name), input, FilterType.LIKE);
        }

        return await userRoleService.Get(filters);
    }

    /// <summary>
    /// Same shape as SearchUserRole, applied to relationship types: a limit of 10, plus a LIKE on
    /// Name only when input is non-empty.
    /// </summary>
    private async Task<IEnumerable<UserRelationshipType>> SearchUserRelation(string input)
    {
        var filters = QueryObject.CreateNew()
                                 .AddLimit(10);

        if (!string.IsNullOrEmpty(input))
        {
            filters.AddFilter(nameof(UserRelationshipType.Name), input, FilterType.LIKE);
        }

        return await userRelationTypeService.Get(filters);
    }

    #endregion

    #region Actions

    /// <summary>
    /// Shows CustomOperationDialog with the given row and edit flag. Once the ShowDialog task
    /// completes, the current page is reloaded whatever the dialog's outcome, so create, edit and
    /// view all end with fresh data.
    /// </summary>
    private async Task OpenDialog(Data? data, bool isEditable = false)
    {
        await popupService.ShowDialog<CustomOperationDialog>(parameters: new()
        {
            [nameof(CustomOperationDialog.Value)] = data,
            [nameof(CustomOperationDialog.IsEditable)] = isEditable
        });

        await dataGrid.RefreshPageData();
    }

    /// <summary>
    /// Asks for confirmation with an OK/Cancel dialog, and any result other than Ok ends the method
    /// without deleting. On delete, the callback passes the service result to the default success
    /// message. The grid reloads only when the service returns true.
    /// </summary>
    private async Task Delete(int entryId)
    {
        var result = await popupService.ShowMessageDialog<CoreLanguageModel>(
            DialogType.OkCancel,
            x => x.Popups.ConfirmDeleteMessage);

        if (result != PopupDialogResult.Ok)
        {
            return;
        }

        var response = await operationService.Delete(entryId,
            deleteResult => DefaultErrorProvider.ShowDefaultDeleteSuccessMessage(deleteResult, popupService));

        if (response)
        {
            await dataGrid.RefreshPageData();
        }
    }

    #endregion

    #region Transform

    /// <summary>
    /// Turns role identifiers into display text. Null Roles gives an empty list. Null UserRoles
    /// returns the Roles list itself unchanged. Otherwise each identifier is replaced by the
    /// localized name of the first UserRole with that Identifier, or kept as is when none matches.
    /// </summary>
    private List<string> GetUserRolesOrIdentifier(Data operation)
    {
        if (operation.Roles == null)
        {
            return new List<string>();
        }

        if (operation.UserRoles == null)
        {
            return operation.Roles;
        }

        // The lookup scans UserRoles once for each role, so cost grows with the product of the two
        // list sizes.
        return operation.Roles
                      .Select(x =>
                      {
                          var dataModel = operation.UserRoles?.FirstOrDefault(y => y.Identifier == x);

                          if (dataModel is null)
                          {
                              return x;
                          }

                          return localization.GetString(dataModel.Name);
                      }).ToList();
    }

    /// <summary>
    /// Turns relationship type ids into display text. Null ids gives an empty list, and null types
    /// gives the ids as strings. Otherwise each id takes the localized name of the first type with
    /// that EntryId, or its number as text. For example, ids [3, 7] with only type 3 loaded gives
    /// [name of 3, "7"].
    /// </summary>
    private List<string> GetRelationshipOrId(List<int>? ids, List<UserRelationshipType>? types)
    {
        if (ids == null)
        {
            return new List<string>();
        }

        if (types == null)
        {
            return ids.Select(x => x.ToString())
                      .ToList();
        }

        return ids.Select(x =>
                  {
                      var dataModel = types?.FirstOrDefault(y => y.EntryId == x);

                      if (dataModel is null)
                      {
                          return x.ToString();
                      }

                      return localization.GetString(dataModel.Name);
                  }).ToList();
    }

    #endregion
}
