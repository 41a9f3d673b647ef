// Stand-in for Prism.Commands.DelegateCommand<T> (Prism library): a command that hands its
// parameter, cast to T, to an action, with an optional can-execute check.
namespace Prism.Commands;

public class DelegateCommand<T> : DelegateCommandBase
{
    private readonly Action<T> executeMethod;
    private readonly Func<T, bool> canExecuteMethod;

    public DelegateCommand(Action<T> executeMethod)
        : this(executeMethod, _ => true)
    {
    }

    public DelegateCommand(Action<T> executeMethod, Func<T, bool> canExecuteMethod)
    {
        this.executeMethod = executeMethod ?? throw new ArgumentNullException(nameof(executeMethod));
        this.canExecuteMethod = canExecuteMethod ?? throw new ArgumentNullException(nameof(canExecuteMethod));
    }

    public void Execute(T parameter) => executeMethod(parameter);

    public bool CanExecute(T parameter) => canExecuteMethod(parameter);

    protected override void ExecuteCore(object? parameter) => Execute((T)parameter!);

    protected override bool CanExecuteCore(object? parameter) => CanExecute((T)parameter!);
}
