// Stand-in for Dapplo.Microsoft.Extensions.Hosting.Wpf's IWpfBuilder: collects the WPF
// Application type that the host creates from its services.
using System.Windows;

namespace Dapplo.Microsoft.Extensions.Hosting.Wpf;

public interface IWpfBuilder
{
    /// <summary>The Application type the host resolves from its services and runs.</summary>
    Type? ApplicationType { get; set; }

    IWpfBuilder UseApplication<TApplication>() where TApplication : Application;
}

internal sealed class WpfBuilder : IWpfBuilder
{
    public Type? ApplicationType { get; set; }

    public IWpfBuilder UseApplication<TApplication>() where TApplication : Application
    {
        ApplicationType = typeof(TApplication);
        return this;
    }
}
