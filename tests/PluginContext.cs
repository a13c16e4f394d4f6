/*
 * Builds the services the plug-in's tests run against in a bUnit context. It reads
 * appsettings.json from the output directory, adds the platform, the user's UI settings, the
 * in-memory store and the service, and signs in a member with birth date, student-id and
 * relationship-type claims. Tests add operations through Create, which collects every callback
 * response in Responses. They render components inside AuthorizedLayout with RenderInLayout and
 * locate elements with Field, Button and Rows. Test parallelization is disabled for the whole
 * assembly.
 */
using System.Security.Claims;
using AngleSharp.Dom;
using Bunit;
using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using Velranex.Core.Models.Technical;
using Velranex.Core.Models.UI;
using Velranex.Core.Models.User;
using Velranex.Core.Services;
using Velranex.Core.Views.Layouts;
using Velranex.CustomOperation.Interfaces;
using Velranex.CustomOperation.Models.UI;
using Velranex.CustomOperation.Services;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Velranex.CustomOperation.Tests;

/// <summary>The services as the example host joins them, over its appsettings.json, signed in as its user.</summary>
public abstract class PluginContext : BunitContext, IAsyncLifetime
{
    /// <summary>
    /// Every logger of the context writes its formatted messages here, under a lock on this list.
    /// </summary>
    protected readonly List<string> Log = new();

    /// <summary>The signed-in user's UI settings, keyed by plug-in name, as the host registers them.</summary>
    protected readonly Dictionary<string, UiSettingsModel> UiSettings = new();

    protected PluginContext()
    {
        // Loose mode answers JavaScript interop calls that no test has set up with default values
        // instead of failing the render.
        JSInterop.Mode = JSRuntimeMode.Loose;
        var configuration = new ConfigurationBuilder().AddJsonFile(Path.Combine(AppContext.BaseDirectory, "appsettings.json")).Build();
        Services.AddSingleton<IConfiguration>(configuration);
        Services.AddVelranexPlatform();
        // The key is the plug-in name; UiElement itself looks the model up by type among the
        // dictionary's values.
        UiSettings["CustomOperation"] = configuration.GetSection("Velranex:User:UiSettings:CustomOperation").Get<CustomOperationUiSettingsModel>()!;
        // The same dictionary instance is registered, so changes a test makes to UiSettings are
        // seen by components rendered afterwards.
        Services.AddSingleton<IReadOnlyDictionary<string, UiSettingsModel>>(UiSettings);
        // One store per context, so every service instance resolved here sees the same operations
        // and the same LastEntryId.
        Services.AddSingleton<CustomOperationStore>();
        Services.AddScoped<ICustomOperationService, CustomOperationService>();
        Services.AddLogging(x => x.AddProvider(new ListLoggerProvider(Log)));
        // These claims give the user a role, age, student-id flag and relationship type of 1, to
        // be compared with an operation's targeting fields.
        AddAuthorization().SetAuthorized("Demo User").SetRoles("member").SetClaims(
            new Claim(ClaimTypes.DateOfBirth, "2000-05-01"),
            new Claim(VelranexClaimTypes.ValidStudentId, "true"),
            new Claim(VelranexClaimTypes.RelationshipType, "1"));
    }

    protected ICustomOperationService Service => Services.GetRequiredService<ICustomOperationService>();

    protected List<ServiceResponse> Responses { get; } = new();

    /// <summary>
    /// Blocks until the operation is created and returns it, with the callback's response appended
    /// to Responses.
    /// </summary>
    protected Models.CustomOperation Create(Models.CustomOperation operation) => Service.Create(operation, Responses.Add).Result!;

    /// <summary>Renders the component inside the platform's layout, with MudBlazor's providers.</summary>
    protected IRenderedComponent<AuthorizedLayout> RenderInLayout<T>(params (string Name, object Value)[] parameters) where T : IComponent =>
        Render<AuthorizedLayout>(p => p.Add(x => x.Body, b =>
        {
            b.OpenComponent<T>(0);
            foreach (var (name, value) in parameters)
            {
                // Each pair is passed to T as a parameter by name, in the given order.
                b.AddAttribute(1, name, value);
            }

            b.CloseComponent();
        }));

    /// <summary>The text field, select or autocomplete input with this label (a required field's label ends with *).</summary>
    protected static IElement Field<T>(IRenderedComponent<T> cut, string label, int index = 0) where T : IComponent =>
        cut.FindAll(".mud-input-control").Where(x => x.QuerySelector("label")?.TextContent.TrimEnd('*') == label)
           .ElementAt(index).QuerySelector("input, textarea")!;

    /// <summary>The button with this text or title; the dialog's come first.</summary>
    protected static IElement Button<T>(IRenderedComponent<T> cut, string textOrTitle, int index = 0) where T : IComponent =>
        cut.FindAll("button").Where(x => x.TextContent.Trim() == textOrTitle || x.GetAttribute("title") == textOrTitle).ElementAt(index);

    /// <summary>A form schema with a required and an optional field.</summary>
    protected const string Schema = """{"Name":"root","Children":[{"Name":"firstName","Label":"First name","Required":true},{"Name":"note","Label":"Note"}]}""";

    /// <summary>The path of the list's create button's icon.</summary>
    protected const string CreateIcon = "M19 13h-6v6h-2v-6H5v-2h6V5h2v6h6v2z";

    /// <summary>
    /// The body rows of the first and any later MudBlazor tables in the rendered layout.
    /// </summary>
    protected static IReadOnlyList<IElement> Rows(IRenderedComponent<AuthorizedLayout> cut) => cut.FindAll(".mud-table-body tr");

    public Task InitializeAsync() => Task.CompletedTask;

    /// <summary>MudBlazor's services dispose asynchronously only.</summary>
    Task IAsyncLifetime.DisposeAsync() => DisposeAsync().AsTask();

    /// <summary>
    /// One object serves as both the provider and the logger for every category, so category names
    /// are dropped, every level is enabled and scopes are ignored.
    /// </summary>
    private sealed class ListLoggerProvider(List<string> log) : ILoggerProvider, ILogger
    {
        public ILogger CreateLogger(string categoryName) => this;

        public IDisposable? BeginScope<TState>(TState state) where TState : notnull => null;

        public bool IsEnabled(LogLevel logLevel) => true;

        public void Log<TState>(LogLevel logLevel, EventId eventId, TState state, Exception? exception, Func<TState, Exception?, string> formatter)
        {
            lock (log)
            {
                log.Add(formatter(state, exception));
            }
        }

        public void Dispose()
        {
        }
    }
}
