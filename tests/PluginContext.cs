using System.Security.Claims;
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

namespace Velranex.CustomOperation.Tests;

/// <summary>The services as the example host joins them, over its appsettings.json, signed in as its user.</summary>
public abstract class PluginContext : BunitContext, IAsyncLifetime
{
    protected readonly List<string> Log = new();

    protected PluginContext(CustomOperationUiSettingsModel? uiSettings = null)
    {
        JSInterop.Mode = JSRuntimeMode.Loose;
        var configuration = new ConfigurationBuilder().AddJsonFile(Path.Combine(AppContext.BaseDirectory, "appsettings.json")).Build();
        Services.AddSingleton<IConfiguration>(configuration);
        Services.AddVelranexPlatform();
        Services.AddSingleton<IReadOnlyDictionary<string, UiSettingsModel>>(new Dictionary<string, UiSettingsModel>
        {
            ["CustomOperation"] = uiSettings ?? configuration.GetSection("Velranex:User:UiSettings:CustomOperation").Get<CustomOperationUiSettingsModel>()!
        });
        Services.AddSingleton<CustomOperationStore>();
        Services.AddScoped<ICustomOperationService, CustomOperationService>();
        Services.AddLogging(x => x.AddProvider(new ListLoggerProvider(Log)));
        AddAuthorization().SetAuthorized("Demo User").SetRoles("member").SetClaims(
            new Claim(ClaimTypes.DateOfBirth, "2000-05-01"),
            new Claim(VelranexClaimTypes.ValidStudentId, "true"),
            new Claim(VelranexClaimTypes.RelationshipType, "1"));
    }

    protected ICustomOperationService Service => Services.GetRequiredService<ICustomOperationService>();

    protected List<ServiceResponse> Responses { get; } = new();

    protected Models.CustomOperation Create(Models.CustomOperation operation) => Service.Create(operation, Responses.Add).Result!;

    /// <summary>Renders the component inside the platform's layout, with MudBlazor's providers.</summary>
    protected IRenderedComponent<AuthorizedLayout> RenderInLayout<T>(params (string Name, object Value)[] parameters) where T : IComponent =>
        Render<AuthorizedLayout>(p => p.Add(x => x.Body, b =>
        {
            b.OpenComponent<T>(0);
            foreach (var (name, value) in parameters)
            {
                b.AddAttribute(1, name, value);
            }

            b.CloseComponent();
        }));

    public Task InitializeAsync() => Task.CompletedTask;

    /// <summary>MudBlazor's services dispose asynchronously only.</summary>
    Task IAsyncLifetime.DisposeAsync() => DisposeAsync().AsTask();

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
