// Stand-in for Dapplo.Microsoft.Extensions.Hosting.Wpf's IHostBuilder extensions: ConfigureWpf
// registers the WPF application and the service that runs it; UseWpfLifetime ends the host when
// the application exits.
using System.Windows;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.DependencyInjection.Extensions;
using Microsoft.Extensions.Hosting;

namespace Dapplo.Microsoft.Extensions.Hosting.Wpf;

public static class HostBuilderWpfExtensions
{
    private const string LifetimeLinkedKey = "Dapplo.Wpf.LifetimeLinked";

    public static IHostBuilder ConfigureWpf(this IHostBuilder hostBuilder, Action<IWpfBuilder>? configureAction = null)
    {
        var builder = new WpfBuilder();
        configureAction?.Invoke(builder);
        return hostBuilder.ConfigureServices((hostContext, services) =>
        {
            // Read when the host is built, so UseWpfLifetime may come before or after ConfigureWpf.
            var context = new WpfContext { IsLifetimeLinked = hostContext.Properties.ContainsKey(LifetimeLinkedKey) };
            services.TryAddSingleton<IWpfBuilder>(builder);
            services.TryAddSingleton(context);
            if (builder.ApplicationType is { } applicationType)
            {
                services.TryAddSingleton(applicationType);
                services.TryAddSingleton<Application>(sp => (Application)sp.GetRequiredService(applicationType));
            }
            services.AddHostedService<WpfHostedService>();
        });
    }

    public static IHostBuilder UseWpfLifetime(this IHostBuilder hostBuilder)
    {
        hostBuilder.Properties[LifetimeLinkedKey] = true;
        return hostBuilder;
    }
}
