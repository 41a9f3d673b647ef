/*
 * Messaging contracts: a message with an id wraps itself in an envelope carrying org, user,
 * station, body type, aggregate id and time; consumers take typed envelopes; a stream sends
 * messages or envelopes and registers consumers.
 */
namespace Yummy.Types
{
  public interface IMessage
  {
    Guid Id { get; }

    IEnvelope Envelop(string orgCode, string username, string stationName);
  }

  public interface IYummyEvent : IMessage
  {
    int EventStream { get; }
  }

  public interface IEnvelope
  {
    IMessage GetMessage();

    string BodyType { get; }
    string OrgCode { get; }
    string Username { get; }
    string StationName { get; }
    Guid? AggregateId { get; }
    DateTimeOffset Time { get; }
  }

  /// <summary>
  /// The out modifier makes this covariant, so an envelope of a derived message type can be used as
  /// one of its base type.
  /// </summary>
  public interface IEnvelope<out T> : IEnvelope where T : IMessage
  {
    T TBody { get; }
  }

  public interface IMessageConsumer<T> where T : IMessage
  {
    ResultMessage Consume(IEnvelope<T> message);
  }

  public interface IAsyncMessageConsumer<T> where T : IMessage
  {
    Task ConsumeAsync(IEnvelope<T> message);
  }

  /// <summary>
  /// TRequest is contravariant and must be a request for TResponse, which ties each handler's
  /// response type to its request.
  /// </summary>
  public interface IAsyncRequestHandler<in TRequest, TResponse> where TRequest : IAsyncRequest<TResponse>
  {
    Task<TResponse> Handle(TRequest message);
  }

  public interface IMessageStream
  {
    Task<ResultMessage> SendAsync<T>(T msg) where T : IMessage;
    Task<ResultMessage> SendAsync<T>(IEnvelope<T> env) where T : IMessage;

    void Subscribe<T>(IAsyncMessageConsumer<T> consumer) where T : IMessage;
    void Subscribe<T>(Action<IEnvelope<T>> consumer) where T : IMessage;
    void Subscribe<T>(Func<IEnvelope<T>, Task> consumer) where T : IMessage;

    void Unsubscribe<T>(IAsyncMessageConsumer<T> consumer) where T : IMessage;
  }
}
