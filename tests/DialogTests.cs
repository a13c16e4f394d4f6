/*
 * Drives the custom-operation dialog through the manager page and the parameter-list component
 * with bUnit, then checks both the rendered markup and what the service stored. The page tests
 * open the dialog with the button whose markup holds the create icon and fill fields found by
 * their labels. The labels and toast texts asserted here must therefore match the components word
 * for word.
 */
using Bunit;
using Microsoft.Extensions.DependencyInjection;
using Newtonsoft.Json;
using Velranex.Core.Interfaces.Services;
using Velranex.Core.Models.Technical.Query;
using Velranex.Core.Models.User;
using Velranex.CustomOperation.Views.Components;
using Velranex.CustomOperation.Views.Pages;
using Xunit;
using Operation = Velranex.CustomOperation.Models.CustomOperation;

namespace Velranex.CustomOperation.Tests;

public class DialogTests : PluginContext
{
    [Fact]
    public async Task Dialog_creates_an_operation_and_edits_it()
    {
        var cut = RenderInLayout<CustomOperationManagerPage>();
        cut.FindAll("button").First(x => x.InnerHtml.Contains(CreateIcon)).Click();
        // The dialog renders after the click, so the first field is set inside WaitForAssertion,
        // which retries the lambda until it stops throwing or times out.
        cut.WaitForAssertion(() => Field(cut, "Action type").Change("SendMail"));
        Field(cut, "Key").Change("To");
        Field(cut, "Value").Change("a@example.org");
        Button(cut, "Add").Click();
        // Typing part of a role name opens the autocomplete popover; clicking its first item picks
        // the role shown as Administrator, which is stored by its identifier admin, as asserted
        // below.
        Field(cut, "Roles").Input("Adm");
        cut.WaitForAssertion(() => cut.Find(".mud-popover-open .mud-list-item").Click());
        Field(cut, "Short name").Change("Mail");
        Field(cut, "Name").Change("Send a mail");
        Field(cut, "Description").Change("Sends a mail");
        Field(cut, "Form schema (JSON)").Change(Schema);
        Button(cut, "Save").Click();

        cut.WaitForAssertion(() => Assert.Single(Rows(cut)));
        Assert.Contains("Created.", cut.Markup);
        Assert.Contains("Administrator", Rows(cut)[0].TextContent);
        // The first entry created in this context gets id 1; the tuple checks the action, the
        // added parameter, the role identifier and the first schema field in one assertion.
        var created = (await Service.GetById(1))!;
        Assert.Equal(("SendMail", "a@example.org", "admin", "firstName"),
            (created.ActionId, created.ActionParameters!["To"], created.Roles!.Single(), created.FormSchema!.Children![0].Name));

        // Only the name is edited, so once the old name is put back the stored entry must
        // serialize exactly like the first save: an edit may not drop or rewrite parameters, roles
        // or the schema.
        Button(cut, "Edit").Click();
        cut.WaitForAssertion(() => Field(cut, "Name").Change("Send mail now"));
        Button(cut, "Save").Click();

        cut.WaitForAssertion(() => Assert.Contains("Send mail now", Rows(cut)[0].TextContent));
        var edited = (await Service.GetById(1))!;
        edited.Name = created.Name;
        Assert.Equal(JsonConvert.SerializeObject(created), JsonConvert.SerializeObject(edited));
    }

    [Fact]
    public async Task Save_with_an_empty_required_field_or_a_broken_schema_shows_the_validation_toast()
    {
        var cut = RenderInLayout<CustomOperationManagerPage>();
        cut.FindAll("button").First(x => x.InnerHtml.Contains(CreateIcon)).Click();
        cut.WaitForAssertion(() => Field(cut, "Action type").Change("SendMail"));
        Field(cut, "Short name").Change("Mail");
        Field(cut, "Name").Change("Send a mail");
        // The description stays empty and the schema is cut-off JSON, so the first save fails for
        // both reasons.
        Field(cut, "Form schema (JSON)").Change("{\"Name\": [");
        Button(cut, "Save").Click();

        cut.WaitForAssertion(() => Assert.Contains("a required field is empty or invalid", cut.Markup));
        // Filling the description still leaves the broken schema, so the second save must also be
        // refused: the dialog stays open and the store stays empty.
        Field(cut, "Description").Change("Sends a mail");
        Button(cut, "Save").Click();

        Assert.NotEmpty(cut.FindAll(".mud-dialog"));
        Assert.Equal(0, await Service.GetCount(QueryObject.CreateNew()));
    }

    [Fact]
    public void Parameter_list_refuses_a_duplicate_key_and_a_nullable_list_turns_null_when_emptied()
    {
        // Starts non-null so that the null assertion proves ItemsChanged reported null, and not
        // merely that it never fired.
        Dictionary<string, string>? reported = new();
        var cut = Render<ActionParametersList>(p => p.Add(x => x.IsNullable, true)
                                                     .Add(x => x.Items, new Dictionary<string, string> { ["Url"] = "/index" })
                                                     .Add(x => x.ItemsChanged, value => reported = value));
        // Adding a key that is already listed must keep the first value and the single row.
        Field(cut, "Key").Change("Url");
        Field(cut, "Value").Change("/other");
        Button(cut, "Add").Click();

        Assert.Equal("/index", cut.Instance.Items!["Url"]);
        Assert.Single(cut.FindAll("tbody tr"));

        // Deleting the only row of a nullable list reports null rather than an empty dictionary.
        Button(cut, "Delete").Click();

        Assert.Null(reported);
    }

    [Fact]
    public void View_is_read_only_and_names_every_selected_role()
    {
        // Twelve roles with the first eleven selected; the dialog's first eleven chips must name
        // them in the same order.
        var roles = Enumerable.Range(1, 12).Select(x => new UserRole { Identifier = $"r{x}", Name = $"Role {x}" }).ToList();
        // The dialog resolves role names through this service, so this list supplies the names
        // Role 1 to Role 12 for r1 to r12.
        Services.AddSingleton<IUserRoleService>(new RoleList(roles));
        Create(new Operation { Name = "Many roles", Roles = roles.Take(11).Select(x => x.Identifier).ToList() });

        var cut = RenderInLayout<CustomOperationManagerPage>();
        cut.WaitForAssertion(() => Button(cut, "View").Click());

        cut.WaitForAssertion(() => Assert.Equal(roles.Take(11).Select(x => x.Name), cut.FindAll(".mud-dialog .mud-chip").Select(x => x.TextContent.Trim()).Take(11)));
        // View mode is read-only, so the dialog offers no Save button.
        Assert.DoesNotContain(cut.FindAll(".mud-dialog button"), x => x.TextContent.Trim() == "Save");
    }

    private sealed class RoleList(List<UserRole> roles) : IUserRoleService
    {
        /// <summary>
        /// Runs the query over the fixed list, as the configured role service does over the roles
        /// from the configuration.
        /// </summary>
        public Task<List<UserRole>> Get(QueryObject query) => Task.FromResult(query.Apply(roles).ToList());
    }
}
