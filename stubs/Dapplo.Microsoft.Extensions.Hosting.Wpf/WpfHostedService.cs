// Stand-in for Dapplo.Microsoft.Extensions.Hosting.Wpf's hosted service: starts an STA thread,
// resolves the WPF Application from the host's services there and runs it; when the application
// exits it stops the host (if the lifetimes are linked), and when the host stops first it shuts
// the application down.
using System.Windows;
using System.Windows.Threading;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;

namespace Dapplo.Microsoft.Extensions.Hosting.Wpf;

internal sealed class WpfHostedService : IHostedService
{
    private readonly IServiceProvider services;
    private readonly WpfContext context;
    private readonly IHostApplicationLifetime hostLifetime;
    private readonly Type applicationType;

    public WpfHostedService(IServiceProvider services, WpfContext context, IHostApplicationLifetime hostLifetime, IWpfBuilder builder)
    {
        this.services = services;
        this.context = context;
        this.hostLifetime = hostLifetime;
        applicationType = builder.ApplicationType ?? throw new InvalidOperationException("ConfigureWpf needs UseApplication<T>() to name the WPF application.");
    }

    public Task StartAsync(CancellationToken cancellationToken)
    {
        var started = new TaskCompletionSource(TaskCreationOptions.RunContinuationsAsynchronously);
        var thread = new Thread(() => RunApplication(started)) { Name = "WPF UI thread", IsBackground = false };
        // WPF needs a single-threaded apartment for its windows, clipboard and drag and drop.
        thread.SetApartmentState(ApartmentState.STA);
        thread.Start();
        return started.Task;
    }

    private void RunApplication(TaskCompletionSource started)
    {
        try
        {
            SynchronizationContext.SetSynchronizationContext(new DispatcherSynchronizationContext(Dispatcher.CurrentDispatcher));
            // The application is created on this thread, so its Dispatcher is this thread's.
            var application = (Application)services.GetRequiredService(applicationType);
            context.WpfApplication = application;
            context.IsRunning = true;
            started.TrySetResult();
            application.Run();
        }
        catch (Exception ex) when (started.TrySetException(ex))
        {
            // Creating the application failed: StartAsync reports it and the host does not start.
        }
        finally
        {
            context.IsRunning = false;
            if (context.IsLifetimeLinked)
            {
                hostLifetime.StopApplication();
            }
        }
    }

    public async Task StopAsync(CancellationToken cancellationToken)
    {
        // The host stops first (e.g. Ctrl+C): end the application on its own thread.
        if (context.IsRunning && context.WpfApplication is { } application)
        {
            await application.Dispatcher.InvokeAsync(() => application.Shutdown());
        }
    }
}
