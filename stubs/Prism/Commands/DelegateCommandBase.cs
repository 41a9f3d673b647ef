// Stand-in for Prism.Commands.DelegateCommandBase (Prism library): the ICommand base that raises
// CanExecuteChanged on the thread the command was created on.
using System.Windows.Input;

namespace Prism.Commands;

public abstract class DelegateCommandBase : ICommand
{
    private readonly SynchronizationContext? synchronizationContext;
    private readonly int creatingThreadId;

    protected DelegateCommandBase()
    {
        synchronizationContext = SynchronizationContext.Current;
        creatingThreadId = Environment.CurrentManagedThreadId;
    }

    public event EventHandler? CanExecuteChanged;

    /// <summary>Tells bound controls to ask CanExecute again; posted to the creating thread when called from another.</summary>
    public void RaiseCanExecuteChanged()
    {
        var handler = CanExecuteChanged;
        if (handler is null)
            return;
        if (synchronizationContext is not null && Environment.CurrentManagedThreadId != creatingThreadId)
            synchronizationContext.Post(_ => handler(this, EventArgs.Empty), null);
        else
            handler(this, EventArgs.Empty);
    }

    protected abstract void ExecuteCore(object? parameter);

    protected abstract bool CanExecuteCore(object? parameter);

    void ICommand.Execute(object? parameter) => ExecuteCore(parameter);

    bool ICommand.CanExecute(object? parameter) => CanExecuteCore(parameter);
}
