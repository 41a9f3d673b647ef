// Stand-in for Prism.Commands.DelegateCommand (Prism library): a parameterless command that runs
// an action, with an optional can-execute check.
namespace Prism.Commands;

/// <summary>
/// Unlike Prism's, this stub has no ObservesProperty or ObservesCanExecute, so only
/// RaiseCanExecuteChanged raises CanExecuteChanged.
/// </summary>
public class DelegateCommand : DelegateCommandBase
{
    private readonly Action executeMethod;
    private readonly Func<bool> canExecuteMethod;

    public DelegateCommand(Action executeMethod)
        : this(executeMethod, () => true)
    {
    }

    public DelegateCommand(Action executeMethod, Func<bool> canExecuteMethod)
    {
        this.executeMethod = executeMethod ?? throw new ArgumentNullException(nameof(executeMethod));
        this.canExecuteMethod = canExecuteMethod ?? throw new ArgumentNullException(nameof(canExecuteMethod));
    }

    public void Execute() => executeMethod();

    public bool CanExecute() => canExecuteMethod();

    protected override void ExecuteCore(object? parameter) => Execute();

    protected override bool CanExecuteCore(object? parameter) => CanExecute();
}
