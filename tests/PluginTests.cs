/*
 * Checks that the manager page takes in each kind of plug-in. A model plug-in changes the loaded
 * entries, and UI plug-ins registered in UIPluginContainer add a table cell, a filter field and a
 * dialog form field. The test plug-ins render plain elements with fixed classes so the test can
 * find them.
 */
using Bunit;
using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.DependencyInjection;
using Velranex.Core.Interfaces.Plugin;
using Velranex.Core.Views.Plugin;
using Velranex.Core.Views.Plugin.DataGrid;
using Velranex.CustomOperation.Views.Pages;
using Xunit;
using Operation = Velranex.CustomOperation.Models.CustomOperation;

namespace Velranex.CustomOperation.Tests;

public class PluginTests : PluginContext
{
    [Fact]
    public void Plugins_enrich_the_page_and_add_a_filter_cell_content_and_a_dialog_field()
    {
        // The enricher overwrites the description of every loaded entry, so seeing enriched in
        // each row proves it runs on the page's data.
        Services.AddSingleton<IModelPlugin<Operation>, Enricher>();
        UIPluginContainer.Register(new TagCell());
        UIPluginContainer.Register(new TagFilter());
        UIPluginContainer.Register(new NameField());
        Create(new Operation { Name = "Tagged", TagIds = [7] });
        Create(new Operation { Name = "Plain" });

        var cut = RenderInLayout<CustomOperationManagerPage>();

        cut.WaitForAssertion(() => Assert.Equal(2, Rows(cut).Count));
        Assert.All(Rows(cut), x => Assert.Contains("enriched", x.TextContent));
        // Rows come newest first, so Tagged, which was created first, is row 1.
        Assert.Contains("Tags: 7", Rows(cut)[1].TextContent);

        // The filter button reports element id 7, which must leave only the entry tagged 7.
        cut.Find("button.tag-filter").Click();
        cut.WaitForAssertion(() => Assert.Contains("Tagged", Assert.Single(Rows(cut)).TextContent));

        Button(cut, "View").Click();
        // After filtering, the only View button opens Tagged, and the form field plug-in receives
        // IsViewing as true.
        cut.WaitForAssertion(() => Assert.Equal("Tagged True", cut.Find(".name-field").TextContent));
    }

    private sealed class Enricher : IModelPlugin<Operation>
    {
        public Task AddPluginDataToModel(IEnumerable<Operation> models)
        {
            foreach (var model in models)
            {
                model.Description = "enriched";
            }

            return Task.CompletedTask;
        }
    }

    private sealed class TagCell : UIShowDataPluginBase<Operation>
    {
        /// <summary>
        /// An entry without tags renders the label followed by an empty list.
        /// </summary>
        public override RenderFragment ShowDataRenderer(Operation data) => b => b.AddContent(0, $"Tags: {string.Join(",", data.TagIds ?? [])}");
    }

    private sealed class TagFilter : UIDataGridFilterFieldPluginBase<Operation>
    {
        public override RenderFragment FilterFieldRenderer(int? selectedElementId) => b =>
        {
            b.OpenElement(0, "button");
            b.AddAttribute(1, "class", "tag-filter");
            // A click raises the base's selected-id callback with the fixed id 7.
            b.AddAttribute(2, "onclick", EventCallback.Factory.Create(this, () => SelectElementIdChanged.InvokeAsync(7)));
            b.CloseElement();
        };
    }

    private sealed class NameField : UIDialogFormFieldPluginBase<Operation>
    {
        public override RenderFragment FormFieldRenderer((Operation Data, bool IsViewing) context) => b =>
        {
            b.OpenElement(0, "span");
            b.AddAttribute(1, "class", "name-field");
            b.AddContent(2, $"{context.Data.Name} {context.IsViewing}");
            b.CloseElement();
        };
    }
}
