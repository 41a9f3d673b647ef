namespace Talredex;

/// <summary>
/// A command accepted by "command/queue" for later processing rather than run on the post.
/// </summary>
public interface IQueuedCommand : ICommand
{
}
