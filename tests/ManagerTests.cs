/*
 * Tests the manager page's table, its action-type filter, the delete confirmation and the button
 * visibility driven by the UI settings, then the service's query handling on its own. Entries are
 * created through the context before the page renders. The page lists rows newest first, while
 * GetWithData without a sort returns them in creation order.
 */
using Bunit;
using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.DependencyInjection;
using Velranex.Core.Models.Technical.Query;
using Velranex.Core.Models.UI;
using Velranex.CustomOperation.Models.UI;
using Velranex.CustomOperation.Shared;
using Velranex.CustomOperation.Views.Pages;
using Xunit;
using Operation = Velranex.CustomOperation.Models.CustomOperation;

namespace Velranex.CustomOperation.Tests;

public class ManagerTests : PluginContext
{
    [Fact]
    public void Manager_shows_the_operations_newest_first_and_filters_them()
    {
        // The role gone and relationship type 9 are not configured, so the row shows them raw next
        // to resolved names: admin as Administrator and 1 as Parent.
        Create(new Operation { ActionId = "SendMail", Name = "Mail", Roles = ["admin", "gone"], RelationshipTypeIds = [1, 9], MinimumPersonsAge = 18 });
        Create(new Operation { ActionId = "Print", Name = "Print", UiActionType = "RedirectToPage" });

        var cut = RenderInLayout<CustomOperationManagerPage>();

        cut.WaitForAssertion(() => Assert.Equal(2, Rows(cut).Count));
        // Print was created last yet sits in row 0, which shows the table lists newest first.
        Assert.Contains("RedirectToPage", Rows(cut)[0].TextContent);
        Assert.Contains("Administrator, gone", Rows(cut)[1].TextContent);
        Assert.Contains("Parent, 9", Rows(cut)[1].TextContent);
        // With only a minimum age, the range renders as 18 followed by an empty upper bound.
        Assert.Contains("18 - ", Rows(cut)[1].TextContent);

        // The list reloads after each input, so these checks wait up to three seconds; None
        // matches no action, and an empty string clears the filter so both rows return.
        Field(cut, "System action type").Input("SendMail");
        cut.WaitForAssertion(() => Assert.Contains("SendMail", Assert.Single(Rows(cut)).TextContent), TimeSpan.FromSeconds(3));
        Field(cut, "System action type").Input("None");
        cut.WaitForAssertion(() => Assert.Empty(Rows(cut)), TimeSpan.FromSeconds(3));
        Field(cut, "System action type").Input(string.Empty);
        cut.WaitForAssertion(() => Assert.Equal(2, Rows(cut).Count), TimeSpan.FromSeconds(3));
    }

    [Fact]
    public async Task Delete_asks_first_and_cancel_keeps_the_row()
    {
        Create(new Operation { ActionId = "Keep" });
        var cut = RenderInLayout<CustomOperationManagerPage>();
        cut.WaitForAssertion(() => Assert.Single(Rows(cut)));

        // The confirmation dialog appears after the click: Cancel must close it and keep the row,
        // while OK must remove the entry from both the table and the store.
        Button(cut, "Delete").Click();
        cut.WaitForAssertion(() => Button(cut, "Cancel").Click());
        cut.WaitForAssertion(() => Assert.Empty(cut.FindAll(".mud-dialog")));
        Assert.Single(Rows(cut));

        Button(cut, "Delete").Click();
        cut.WaitForAssertion(() => Button(cut, "OK").Click());

        cut.WaitForAssertion(() => Assert.Empty(Rows(cut)));
        Assert.Contains("Deleted.", cut.Markup);
        Assert.Equal(0, await Service.GetCount(QueryObject.CreateNew()));
    }

    [Fact]
    public void Buttons_follow_the_ui_settings_and_without_the_section_the_user_is_sent_to_index()
    {
        // A default entry gives the table one row to carry the per-row buttons.
        Create(new Operation());
        // The section allows only View, so Edit, Delete and the create button must be missing.
        UiSettings["CustomOperation"] = new CustomOperationUiSettingsModel { CustomOperationManager = new() { Operations = [UiOperation.View] } };

        var cut = RenderInLayout<CustomOperationManagerPage>();

        cut.WaitForAssertion(() => Assert.Single(Rows(cut)));
        Assert.Single(cut.FindAll("button[title='View']"));
        Assert.Empty(cut.FindAll("button[title='Edit'], button[title='Delete']"));
        Assert.DoesNotContain(CreateIcon, cut.Markup);

        // Settings without the manager section make the page navigate to /index as soon as it
        // renders.
        UiSettings["CustomOperation"] = new CustomOperationUiSettingsModel();
        RenderInLayout<CustomOperationManagerPage>();

        Assert.EndsWith("/index", Services.GetRequiredService<NavigationManager>().Uri);
    }

    [Fact]
    public async Task Service_applies_the_lists_filters_sort_page_and_count_and_loads_the_names()
    {
        // Alpha fills every list field used by the filters below, and Beta's role gone is not
        // configured.
        var alpha = Create(new Operation { ActionId = "A", Name = "Alpha", Roles = ["member"], RelationshipTypeIds = [2], NoRelationshipTypeIds = [1], Scope = ScopeType.Related, TagIds = [7] });
        var beta = Create(new Operation { ActionId = "B", Name = "Beta", Roles = ["admin", "gone"] });
        var gamma = Create(new Operation { ActionId = "A", Name = "Gamma" });
        async Task<int[]> Ids(QueryObject query) => (await Service.GetWithData(query)).Select(x => x.EntryId).ToArray();

        // EQUAL matches the whole value, and without a sort the results come in creation order.
        Assert.Equal([alpha.EntryId, gamma.EntryId], await Ids(QueryObject.CreateNew().AddFilter("ActionId", "A", FilterType.EQUAL)));
        // The count ignores the limit: two matches are counted although the limit is one.
        Assert.Equal(2, await Service.GetCount(QueryObject.CreateNew().AddFilter("ActionId", "A", FilterType.EQUAL).AddLimit(1)));
        // LIKE matches part of the name regardless of case, so alp finds Alpha.
        Assert.Equal([alpha.EntryId], await Ids(QueryObject.CreateNew().AddFilter("Name", "alp", FilterType.LIKE)));
        // CONTAINS works on the string list Roles, ARRAY_CONTAIN on the id lists and ANY on the
        // enum Scope; each of these picks out a single entry.
        Assert.Equal([beta.EntryId], await Ids(QueryObject.CreateNew().AddFilter("Roles", "admin", FilterType.CONTAINS)));
        Assert.Equal([alpha.EntryId], await Ids(QueryObject.CreateNew().AddFilter("RelationshipTypeIds", 2, FilterType.ARRAY_CONTAIN)));
        Assert.Equal([alpha.EntryId], await Ids(QueryObject.CreateNew().AddFilter("TagIds", 7, FilterType.ARRAY_CONTAIN)));
        Assert.Equal([alpha.EntryId], await Ids(QueryObject.CreateNew().AddFilter("Scope", ScopeType.Related, FilterType.ANY)));
        // Sorted by id descending, the order is gamma, beta, alpha; a page of size one at page 1
        // skips gamma and gives beta, so pages count from zero.
        Assert.Equal([beta.EntryId], await Ids(QueryObject.FromBasicParts(new(), ("EntryId", "desc"), 1, 1)));

        var all = await Service.GetWithData(QueryObject.CreateNew());
        // Resolved names skip unknown identifiers, so Beta's roles give Administrator alone;
        // all[0] is Alpha, whose type 2 resolves to Child and whose excluded type 1 resolves to
        // Parent.
        Assert.Equal(["Administrator"], all[1].UserRoles!.Select(x => x.Name));
        Assert.Equal(["Child"], all[0].RelationshipTypes!.Select(x => x.Name));
        Assert.Equal(["Parent"], all[0].NoRelationshipTypes!.Select(x => x.Name));
    }
}
