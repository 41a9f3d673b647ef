namespace Yummy.Types
{
  /// <summary>
  /// A command asks for a change; a handler either accepts it (and raises events) or refuses it.
  /// </summary>
  public interface IYummyCommand : IMessage
  {
  }

  /// <summary>
  /// A command that only acts on this side (upload, notify, local bookkeeping) and is not posted
  /// to the server.
  /// </summary>
  public interface IYummyOperation : IYummyCommand
  {
  }

  /// <summary>
  /// A command that the server puts on its command queue instead of running at once.
  /// </summary>
  public interface IYummyQueuedCommand : IYummyCommand
  {
  }

  /// <summary>
  /// A request answered by one IAsyncRequestHandler with a TResponse.
  /// </summary>
  public interface IAsyncRequest<TResponse>
  {
  }

  /// <summary>
  /// Marks an event that is never synchronised to the server.
  /// </summary>
  public interface IStayLocal
  {
  }

  /// <summary>
  /// Marks a frequent message that is left out of the message log.
  /// </summary>
  public interface IDontClogTheLog
  {
  }
}
