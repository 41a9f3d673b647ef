namespace Talredex;

/// <summary>
/// A command on a worker or employee identity, posted to "command" and run at once.
/// </summary>
public interface IWorkerCommand : ICommand
{
}
