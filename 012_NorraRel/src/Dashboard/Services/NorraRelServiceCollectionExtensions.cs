using NorraRel.Dashboard.Registration;
using NorraRel.Layout;
using NorraRel.Services;
using NorraRel.Startup;
using NorraRel.Theming;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.DependencyInjection.Extensions;

namespace NorraRel.Dashboard.Services;

public static class NorraRelServiceCollectionExtensions
{
    public static IServiceCollection AddNorraRelPlatform(
        this IServiceCollection services)
    {
        // Platform host services stay here. Product modules register their own services,
        // screens, pages, and tiles from their registration classes.
        services.TryAddTransient<NorraRelContextAccessor>();
        services.TryAddScoped<WorkspaceThemeService>();
        services.TryAddSingleton<NorraRelModuleCatalog>();
        // Empty query defaults apply only when no module registered its own implementation before
        // this call.
        services.TryAddSingleton<NorraRel.Dashboard.Contracts.IActiveSessionsQuery, EmptyActiveSessionsQuery>();
        services.TryAddSingleton<NorraRel.Dashboard.Contracts.IWorkspaceHomeQuery, EmptyWorkspaceHomeQuery>();
        services.TryAddScoped<IOrganisationSelectionStore, BrowserOrganisationSelectionStore>();
        services.TryAddScoped<IWorkspaceStartupFlow, WorkspaceSessionStartupFlow>();
        services.TryAddSingleton<WorkspaceStartupOptions>();
        services.TryAddSingleton<NorraRelShellOptions>();
        // TryAddEnumerable adds the core module once even if this method runs twice, alongside
        // other modules.
        services.TryAddEnumerable(ServiceDescriptor.Singleton<NorraRel.Dashboard.Contracts.INorraRelModule, CoreNorraRelModule>());
        return services;
    }

    public static IServiceCollection ConfigureNorraRelStartup(
        this IServiceCollection services,
        Action<WorkspaceStartupOptions> configure)
    {
        var options = new WorkspaceStartupOptions();
        configure(options);
        // Replace swaps out the default from AddNorraRelPlatform whether called before or after
        // it; the configured instance is built immediately, so later calls override earlier ones.
        services.Replace(ServiceDescriptor.Singleton(options));
        return services;
    }

    public static IServiceCollection ConfigureNorraRelShell(
        this IServiceCollection services,
        Action<NorraRelShellOptions> configure)
    {
        var options = new NorraRelShellOptions();
        configure(options);
        services.Replace(ServiceDescriptor.Singleton(options));
        return services;
    }
}
