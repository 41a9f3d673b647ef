using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.DependencyInjection.Extensions;
using NorraRel.Dashboard.Contracts;
using NorraRel.Dashboard.Services;
using NorraRel.Work.Services;

namespace NorraRel.Work.Registration;

public static class NorraRelWorkServiceCollectionExtensions
{
    /// <summary>
    /// Registers the workspace platform and the Work module. The Work queries themselves come from
    /// the host.
    /// </summary>
    public static IServiceCollection AddNorraRelWorkModule(this IServiceCollection services)
    {
        services.AddNorraRelPlatform();
        services.TryAddEnumerable(ServiceDescriptor.Singleton<INorraRelModule, NorraRelWorkModule>());
        // Live loading unless the host registers its own settings.
        services.TryAddSingleton<HostActivityPageSettings>();
        return services;
    }
}
