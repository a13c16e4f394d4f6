// The short host program: the platform's stand-in with the custom operation plug-in loaded, signed in as the user in appsettings.json.
using Microsoft.AspNetCore.Authentication;
using Velranex.Core.Models.UI;
using Velranex.Core.Services;
using Velranex.CustomOperation.Example.Components;
using Velranex.CustomOperation.Interfaces;
using Velranex.CustomOperation.Models.UI;
using Velranex.CustomOperation.Services;

// Builds the host, registers the platform, authentication and the plug-in's services, then serves
// the Razor components.
var builder = WebApplication.CreateBuilder(args);
// Makes static web assets from referenced projects and packages available outside the Development
// environment as well.
builder.WebHost.UseStaticWebAssets();

builder.Services.AddRazorComponents().AddInteractiveServerComponents();
builder.Services.AddVelranexPlatform();
// GetOwnRelated reads the role, relationship type, birth date and student id claims of the user
// that this default scheme signs in.
builder.Services.AddAuthentication(ConfiguredUserAuthenticationHandler.SchemeName)
       .AddScheme<AuthenticationSchemeOptions, ConfiguredUserAuthenticationHandler>(ConfiguredUserAuthenticationHandler.SchemeName, null);
builder.Services.AddAuthorization();
builder.Services.AddCascadingAuthenticationState();

// The signed-in user's UI settings, keyed by plug-in name.
builder.Services.AddSingleton<IReadOnlyDictionary<string, UiSettingsModel>>(new Dictionary<string, UiSettingsModel>
{
    ["CustomOperation"] = builder.Configuration.GetSection("Velranex:User:UiSettings:CustomOperation").Get<CustomOperationUiSettingsModel>() ?? new()
});

// One store for the whole process, so every circuit sees the same operations.
builder.Services.AddSingleton<CustomOperationStore>();
// Scoped, because it takes the AuthenticationStateProvider, which is scoped per circuit.
builder.Services.AddScoped<ICustomOperationService, CustomOperationService>();

var app = builder.Build();
app.UseAuthentication();
app.UseAuthorization();
// Comes after authentication and authorization, as ASP.NET Core requires for antiforgery.
app.UseAntiforgery();
app.MapStaticAssets();
// Without the plug-in assembly, its routable components would not be found by the router.
app.MapRazorComponents<App>()
   .AddInteractiveServerRenderMode()
   .AddAdditionalAssemblies(typeof(CustomOperationService).Assembly);
app.Run();
