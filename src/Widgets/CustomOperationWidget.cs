/*
 * Renders a dashboard widget that lists the current user's custom operations as navigation links.
 * OnInitializedAsync sets loading, fetches entries from the custom operation service with a
 * desktop display type filter, then clears loading. BuildRenderTree reads those two fields.
 * Because loading is set before the await, the render Blazor performs while the fetch is pending
 * shows a spinner card, and the render after it completes shows the entries. Once loading is over,
 * a null or empty list makes the widget render nothing. Each loaded entry becomes one link in a
 * card that has a fixed icon column beside a titled menu.
 */
using Velranex.Core.Interfaces.Services;
using Velranex.Core.Models.Language;
using Velranex.Core.Models.Technical.Query;
using Velranex.Core.Shared.UI;
using Velranex.Core.Views.Widgets;
using Velranex.CustomOperation.Interfaces;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using MudBlazor;

namespace Velranex.CustomOperation.Views.Widgets
{
    /// <summary>
    /// Widget for navigation via <see cref="Models.CustomOperation"/>.
    /// </summary>
    public class CustomOperationWidget : WidgetBase
    {
        /// <inheritdoc cref="ICustomOperationService"/>
        [Inject] private ICustomOperationService customOperationService { get; set; }

        /// <inheritdoc cref="ILocalizationService"/>
        [Inject] private ILocalizationService localization { get; set; }

        /// <inheritdoc cref="NavigationManager"/>
        [Inject] private NavigationManager navigation { get; set; }

        /// <summary>
        /// Indicator for display info.
        /// </summary>
        private bool loading;

        /// <summary>
        /// Active entries.
        /// </summary>
        private List<Models.CustomOperation> entries;

        /// <inheritdoc />
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // do not render this if no active entry is existing once loading is done
            if (!loading && (entries == null || entries.Count <= 0)) 
                return;

            // Every sequence number in this method is a constant tied to its place in the code.
            // Keep them unique when adding or moving elements, because Blazor's diffing matches
            // elements across renders by these numbers.
            builder.OpenComponent<MudCard>(0);
            builder.AddAttribute(1, "Elevation", 0);
            // The child content is a lambda that runs when MudCard renders it, so it reads loading
            // and entries as they are at that render, not as they were when BuildRenderTree
            // started.
            builder.AddAttribute(2, "ChildContent", (RenderFragment)(card =>
            {
                // While loading, only a centered indeterminate spinner is drawn and the lambda
                // returns, so the entry loop below is never reached before entries is assigned.
                if (loading)
                {
                    card.OpenComponent<MudStack>(3);
                    card.AddAttribute(4, "AlignItems", AlignItems.Center);
                    card.AddAttribute(5, "Justify", Justify.Center);
                    card.AddAttribute(6, "ChildContent", (RenderFragment)(spinnerStack =>
                    {
                        spinnerStack.OpenComponent<MudProgressCircular>(7);
                        spinnerStack.AddAttribute(8, "Class", "ma-5");
                        spinnerStack.AddAttribute(9, "Color", Color.Default);
                        spinnerStack.AddAttribute(10, "Style", "height:70px;width:70px;");
                        spinnerStack.AddAttribute(11, "Indeterminate", true);
                        spinnerStack.CloseComponent();
                    }));
                    card.CloseComponent();
                    return;
                }

                // Reaching this point means loading is false and, by the guard at the top of the
                // method, entries is non-null with at least one item.
                card.OpenComponent<MudCardContent>(12);
                card.AddAttribute(13, "Class", "pa-0");
                card.AddAttribute(14, "ChildContent", (RenderFragment)(content =>
                {
                    content.OpenComponent<MudPaper>(15);
                    content.AddAttribute(16, "ChildContent", (RenderFragment)(paper =>
                    {
                        paper.OpenComponent<MudStack>(17);
                        paper.AddAttribute(18, "Row", true);
                        // Stretch makes the tertiary-colored icon column as tall as the navigation
                        // stack beside it, however many lines the links wrap into.
                        paper.AddAttribute(19, "AlignItems", AlignItems.Stretch);
                        paper.AddAttribute(20, "ChildContent", (RenderFragment)(row =>
                        {
                            row.OpenComponent<MudPaper>(21);
                            row.AddAttribute(22, "Elevation", 0);
                            // The icon column keeps a fixed 150px width, and the navigation stack
                            // fills the rest of the row through its 100% width.
                            row.AddAttribute(23, "Width", "150px");
                            row.AddAttribute(24, "Class", "mud-theme-tertiary align-content-center d-flex justify-center");
                            row.AddAttribute(25, "ChildContent", (RenderFragment)(iconPaper =>
                            {
                                iconPaper.OpenComponent<MudStack>(26);
                                iconPaper.AddAttribute(27, "Justify", Justify.Center);
                                iconPaper.AddAttribute(28, "AlignItems", AlignItems.Center);
                                iconPaper.AddAttribute(29, "ChildContent", (RenderFragment)(iconStack =>
                                {
                                    iconStack.OpenComponent<MudAvatar>(30);
                                    iconStack.AddAttribute(31, "Color", Color.Secondary);
                                    iconStack.AddAttribute(32, "Elevation", 2);
                                    iconStack.AddAttribute(33, "Style", "width:70px; height:70px;");
                                    iconStack.AddAttribute(34, "Size", Size.Large);
                                    iconStack.AddAttribute(35, "ChildContent", (RenderFragment)(avatar =>
                                    {
                                        // The icon is passed as literal SVG markup and sized at
                                        // 50px inside the 70px avatar.
                                        avatar.OpenComponent<MudIcon>(36);
                                        avatar.AddAttribute(37, "Icon", "<rect fill=\"none\" height=\"24\" width=\"24\"/><path d=\"M11.71,17.99C8.53,17.84,6,15.22,6,12c0-3.31,2.69-6,6-6c3.22,0,5.84,2.53,5.99,5.71l-2.1-0.63C15.48,9.31,13.89,8,12,8 c-2.21,0-4,1.79-4,4c0,1.89,1.31,3.48,3.08,3.89L11.71,17.99z M22,12c0,0.3-0.01,0.6-0.04,0.9l-1.97-0.59C20,12.21,20,12.1,20,12 c0-4.42-3.58-8-8-8s-8,3.58-8,8s3.58,8,8,8c0.1,0,0.21,0,0.31-0.01l0.59,1.97C12.6,21.99,12.3,22,12,22C6.48,22,2,17.52,2,12 C2,6.48,6.48,2,12,2S22,6.48,22,12z M18.23,16.26L22,15l-10-3l3,10l1.26-3.77l4.27,4.27l1.98-1.98L18.23,16.26z\"/>");
                                        avatar.AddAttribute(38, "Style", "width:50px; height:50px;");
                                        avatar.AddAttribute(39, "Color", Color.Tertiary);
                                        avatar.CloseComponent();
                                    }));
                                    iconStack.CloseComponent();
                                }));
                                iconPaper.CloseComponent();
                            }));
                            row.CloseComponent();
                            // Literal whitespace markup separates the icon column from the
                            // navigation stack in the rendered HTML.
                            row.AddMarkupContent(40, "\r\n\r\n                        ");

                            // Navigation Entries
                            row.OpenComponent<MudStack>(41);
                            row.AddAttribute(42, "Spacing", 1);
                            row.AddAttribute(43, "Style", "width: 100%");
                            row.AddAttribute(44, "Class", "py-3");
                            row.AddAttribute(45, "ChildContent", (RenderFragment)(navStack =>
                            {
                                navStack.OpenComponent<MudText>(46);
                                navStack.AddAttribute(47, "Typo", Typo.h5);
                                navStack.AddAttribute(48, "ChildContent", (RenderFragment)(title =>
                                    title.AddContent(49, localization.GetString((CoreLanguageModel x) => x.General.Actions))));
                                navStack.CloseComponent();
                                navStack.AddMarkupContent(50, "\r\n\r\n                            ");

                                navStack.OpenComponent<MudNavMenu>(51);
                                navStack.AddAttribute(52, "Bordered", true);
                                navStack.AddAttribute(53, "Rounded", true);
                                navStack.AddAttribute(54, "Margin", Margin.Dense);
                                navStack.AddAttribute(55, "Class", "d-flex flex-wrap flex-grow-1");
                                // The menu uses flex-wrap, so links flow onto further lines when
                                // they do not fit the row width.
                                navStack.AddAttribute(56, "ChildContent", (RenderFragment)(navMenu =>
                                {
                                    // One for each in-scope menu entry
                                    foreach (Models.CustomOperation menuitem in entries)
                                    {
                                        // Sequence numbers 57 to 66 repeat for every entry, which
                                        // is the expected form for elements emitted inside a loop.
                                        navMenu.OpenComponent<MudNavLink>(57);
                                        // A null Icon is replaced with an empty svg element, so
                                        // the link always receives icon markup.
                                        navMenu.AddAttribute(58, "Icon", menuitem.Icon ?? "<svg></svg>");
                                        // The link points to a route built from the entry id,
                                        // relative to the current base; for example, EntryId 42
                                        // gives ./custom_operation/42.
                                        navMenu.AddAttribute(59, "Href", $"./custom_operation/{menuitem.EntryId}");
                                        navMenu.AddAttribute(60, "IconColor", Color.Tertiary);
                                        // ForceLoad makes the link perform a full browser page
                                        // load instead of client-side routing.
                                        navMenu.AddAttribute(61, "ForceLoad", true);
                                        navMenu.AddAttribute(62, "ChildContent", (RenderFragment)(navLink =>
                                        {
                                            navLink.OpenComponent<MudText>(63);
                                            navLink.AddAttribute(64, "Typo", Typo.input);
                                            navLink.AddAttribute(65, "ChildContent", (RenderFragment)(text =>
                                                text.AddContent(66, localization.GetString(menuitem.Name))));
                                            navLink.CloseComponent();
                                        }));
                                        navMenu.CloseComponent();
                                    }
                                }));
                                navStack.CloseComponent();
                            }));
                            row.CloseComponent();
                        }));
                        paper.CloseComponent();
                    }));
                    content.CloseComponent();
                }));
                card.CloseComponent();
            }));
            // Closing the MudCard ends the single root component this widget renders once loading
            // has finished with entries present.
            builder.CloseComponent();
        }

        /// <inheritdoc/>
        public override Func<IReadOnlyDictionary<string, Core.Models.UI.UiSettingsModel>, object> UiSettingsSelector =>
            CreateUiSettingsSelector<Models.UI.CustomOperationUiSettingsModel>(x => x?.CustomOperation);

        /// <inheritdoc />
        protected override async Task OnInitializedAsync()
        {
            //set loading true
            loading = true;

            QueryObject query = new QueryObject();
            // The return value of AddFilter is assigned back to query, so the DisplayType filter
            // with UIDisplayType.Desktop is kept whether the call changes the object or returns a
            // new one.
            query = query.AddFilter("DisplayType", UIDisplayType.Desktop);

            // load active entries
            entries = await customOperationService.GetOwnRelated(query);

            //set loading false
            loading = false;
        }
    }
}
