/*
 * Tests the page that runs one custom operation: its form is built from the operation's schema,
 * and Execute hands the form data to the service, which writes a log line. A RedirectToPage UI
 * action then navigates. Reading the NavigationManager's Uri after each run shows where the page
 * went.
 */
using Bunit;
using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.DependencyInjection;
using Newtonsoft.Json;
using Velranex.CustomOperation.Views.Pages;
using Velranex.RecursiveInput.Models.AbstractBases;
using Xunit;
using Operation = Velranex.CustomOperation.Models.CustomOperation;

namespace Velranex.CustomOperation.Tests;

public class PageTests : PluginContext
{
    private string Uri => Services.GetRequiredService<NavigationManager>().Uri;

    [Fact]
    public void Page_runs_the_operation_with_its_form_data_then_redirects()
    {
        // The description mixes allowed markup with a script, and the redirect's Delay is 0.
        var operation = Create(new Operation
        {
            ActionId = "SendMail", ActionParameters = new() { ["To"] = "a@example.org" }, Name = "Send a mail",
            Description = "Sends <b>bold</b> mail<script>alert(1)</script>", FormSchema = JsonConvert.DeserializeObject<SchemaComponentBase>(Schema),
            UiActionType = "RedirectToPage", UiActionParameters = new() { ["Url"] = "/index", ["UrlParams"] = "from=op", ["Delay"] = "0" }
        });
        var cut = RenderInLayout<CustomOperationPage>(("OperationId", operation.EntryId));

        // Execute stays disabled until the schema's required field is filled.
        cut.WaitForAssertion(() => Assert.True(Button(cut, "Execute").HasAttribute("disabled")));
        Assert.Contains("Send a mail", cut.Find("h5").TextContent);
        // The description is rendered as HTML with the script removed.
        Assert.Contains("<b>bold</b>", cut.Markup);
        Assert.DoesNotContain("alert(1)", cut.Markup);

        Field(cut, "First name").Input("Ada");
        Button(cut, "Execute").Click();

        // The target is Url, then a question mark, then UrlParams: /index?from=op.
        cut.WaitForAssertion(() => Assert.EndsWith("/index?from=op", Uri));
        Assert.Contains("Done.", cut.Markup);
        // The log line holds the action id, the parameters as JSON and the form data; the unfilled
        // note field appears there as null.
        Assert.Contains(Log, x => x.Contains("SendMail") && x.Contains("{\"To\":\"a@example.org\"}") && x.Contains("{\"firstName\":\"Ada\",\"note\":null}"));
    }

    [Fact]
    public async Task Missing_redirect_parameters_read_as_empty_and_a_failed_run_does_not_redirect()
    {
        var onlyUrl = Create(new Operation { ActionId = "Ping", UiActionType = "RedirectToPage", UiActionParameters = new() { ["Url"] = "/index" } });
        var cut = RenderInLayout<CustomOperationPage>(("OperationId", onlyUrl.EntryId));
        cut.WaitForAssertion(() => Button(cut, "Execute").Click());

        // A missing UrlParams reads as empty, but the question mark is still appended, giving
        // /index?; without a schema the form data is logged as null.
        cut.WaitForAssertion(() => Assert.EndsWith("/index?", Uri));
        Assert.Contains(Log, x => x.Contains("Ping") && x.EndsWith("form data (null)"));

        var removed = Create(new Operation { UiActionType = "RedirectToPage", UiActionParameters = new() { ["Url"] = "/gone" } });
        cut = RenderInLayout<CustomOperationPage>(("OperationId", removed.EntryId));
        cut.WaitForAssertion(() => Assert.NotEmpty(cut.FindAll("button")));
        // The entry is deleted after the page has loaded it, so Execute fails inside the service.
        await Service.Delete(removed.EntryId, Responses.Add);
        Button(cut, "Execute").Click();

        cut.WaitForAssertion(() => Assert.Contains($"There is no custom operation {removed.EntryId}.", cut.Markup));
        // The URL still ends with the earlier /index? rather than /gone, which shows a failed run
        // does not redirect.
        Assert.EndsWith("/index?", Uri);
    }

    [Fact]
    public void An_unknown_id_shows_no_form_and_no_execute_button()
    {
        // No operation has id 42, so the page renders neither inputs nor buttons.
        var cut = RenderInLayout<CustomOperationPage>(("OperationId", 42));

        Assert.Empty(cut.FindAll("input"));
        Assert.Empty(cut.FindAll("button"));
    }
}
