// Stand-in for Dapplo.Microsoft.Extensions.Hosting.Wpf's WPF context: what the hosted service
// knows of the running WPF application and whether its end ends the host.
using System.Windows;
using System.Windows.Threading;

namespace Dapplo.Microsoft.Extensions.Hosting.Wpf;

public interface IWpfContext
{
    /// <summary>True once UseWpfLifetime was called: the host stops when the application exits.</summary>
    bool IsLifetimeLinked { get; }

    /// <summary>True while the application's dispatcher loop runs.</summary>
    bool IsRunning { get; }

    Application? WpfApplication { get; }

    Dispatcher? Dispatcher { get; }
}

internal sealed class WpfContext : IWpfContext
{
    public bool IsLifetimeLinked { get; init; }

    public bool IsRunning { get; set; }

    public Application? WpfApplication { get; set; }

    public Dispatcher? Dispatcher => WpfApplication?.Dispatcher;
}
