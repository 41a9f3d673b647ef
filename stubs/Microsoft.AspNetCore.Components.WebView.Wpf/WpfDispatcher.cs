// Stand-in for the WPF Blazor WebView's component dispatcher: runs Blazor's rendering work on the
// WPF thread that owns the control.
using WindowsDispatcher = System.Windows.Threading.Dispatcher;

namespace Microsoft.AspNetCore.Components.WebView.Wpf;

/// <summary>
/// Runs a work item at once on the owning WPF thread; from other threads, queues it there and
/// returns its task.
/// </summary>
internal sealed class WpfDispatcher : Dispatcher
{
    private readonly WindowsDispatcher dispatcher;

    public WpfDispatcher(WindowsDispatcher dispatcher)
    {
        this.dispatcher = dispatcher;
    }

    public override bool CheckAccess() => dispatcher.CheckAccess();

    public override Task InvokeAsync(Action workItem)
    {
        if (CheckAccess())
        {
            workItem();
            return Task.CompletedTask;
        }
        return dispatcher.InvokeAsync(workItem).Task;
    }

    public override Task InvokeAsync(Func<Task> workItem)
        => CheckAccess() ? workItem() : dispatcher.InvokeAsync(workItem).Task.Unwrap();

    public override Task<TResult> InvokeAsync<TResult>(Func<TResult> workItem)
        => CheckAccess() ? Task.FromResult(workItem()) : dispatcher.InvokeAsync(workItem).Task;

    public override Task<TResult> InvokeAsync<TResult>(Func<Task<TResult>> workItem)
        => CheckAccess() ? workItem() : dispatcher.InvokeAsync(workItem).Task.Unwrap();
}
