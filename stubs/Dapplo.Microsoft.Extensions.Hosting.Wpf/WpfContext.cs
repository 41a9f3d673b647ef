// Stand-in for Dapplo.Microsoft.Extensions.Hosting.Wpf's WPF context: what the hosted service
// knows of the running WPF application and whether its end ends the host.
using System.Windows;

namespace Dapplo.Microsoft.Extensions.Hosting.Wpf;

internal sealed class WpfContext
{
    /// <summary>True once UseWpfLifetime was called: the host stops when the application exits.</summary>
    public bool IsLifetimeLinked { get; init; }

    /// <summary>True while the application's dispatcher loop runs.</summary>
    public bool IsRunning { get; set; }

    public Application? WpfApplication { get; set; }
}
