// Stand-in for the platform's service registration: MudBlazor and the services above, over the host's configuration.
using Microsoft.Extensions.DependencyInjection;
using MudBlazor.Services;
using Velranex.Core.Interfaces.Plugin;
using Velranex.Core.Interfaces.Services;
using Velranex.Core.Views.ViewLogic;

namespace Velranex.Core.Services;

public static class PlatformServices
{
    public static IServiceCollection AddVelranexPlatform(this IServiceCollection services)
    {
        services.AddMudServices();
        services.AddSingleton<ILocalizationService, LocalizationService>();
        services.AddScoped<PopupService>();
        services.AddSingleton<IUserRoleService, UserRoleService>();
        services.AddSingleton<IUserRelationshipTypeService, UserRelationshipTypeService>();
        services.AddScoped<IModelPluginContainer, ModelPluginContainer>();
        return services;
    }
}
