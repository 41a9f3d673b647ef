// Stands in for an Azure Service Bus namespace (the server) that 001's AzureEventStoreSyncer sends the
// station's event and command records to, through the served Azure.Messaging.ServiceBus client. No
// Service Bus runs here, so this is an AMQP 1.0 listener on the served AMQPNetLite.Core, reached by
// the client's web-socket transport: the host hands each accepted web socket (subprotocol "amqp") to
// Accept. It answers what that client asks of a namespace: the MSSBCBS SASL mechanism (taken as
// anonymous), the claims-based put-token on "$cbs" (every token accepted), and a sender link to a
// queue ("/<queue>"), whose every message is accepted and handed to the receiver given in order.
using System.Net.WebSockets;
using System.Threading.Channels;
using Amqp;
using Amqp.Framing;
using Amqp.Listener;
using Amqp.Sasl;
using Amqp.Types;

namespace ServiceBusQueue;

/// <summary>
/// One stand-in namespace. <paramref name="receive"/> gets each message sent to a queue: the queue's
/// name, the body's bytes, the content type and the subject.
/// </summary>
public sealed class ServiceBusNamespace : IDisposable
{
    readonly WebSocketTransports transports = new();
    readonly ContainerHost host;

    public ServiceBusNamespace(Action<string, byte[], string?, string?> receive)
    {
        host = new ContainerHost(new Address("ws+standin://servicebus"));
        host.CustomTransports.Add("ws+standin", transports);
        host.Listeners[0].SASL.EnableMechanism(new Symbol("MSSBCBS"), SaslProfile.Anonymous);
        host.Listeners[0].AMQP.MaxFrameSize = 64 * 1024;
        host.RegisterRequestProcessor("$cbs", new TokenProcessor());
        host.RegisterLinkProcessor(new QueueLinks(receive));
        host.Open();
    }

    /// <summary>Runs the AMQP connection over an accepted web socket until either side closes it.</summary>
    public Task Accept(WebSocket socket)
    {
        var transport = new WebSocketTransport(socket);
        transports.Accepted.Writer.TryWrite(transport);
        return transport.Closed.Task;
    }

    public void Dispose() => host.Close();

    /// <summary>The put-token request: accepted, answered with the status the client reads, correlated to it.</summary>
    sealed class TokenProcessor : IRequestProcessor
    {
        public int Credit => 100;

        public void Process(RequestContext requestContext) =>
            requestContext.Complete(new Message
            {
                Properties = new Properties { CorrelationId = requestContext.Message.Properties.MessageId },
                ApplicationProperties = new ApplicationProperties { ["status-code"] = 202, ["status-description"] = "Accepted" },
            });
    }

    /// <summary>A sender link to a queue: its target names the queue; each transfer is accepted and received.</summary>
    sealed class QueueLinks(Action<string, byte[], string?, string?> receive) : ILinkProcessor
    {
        public void Process(AttachContext attachContext)
        {
            var queue = ((attachContext.Attach.Target as Target)?.Address ?? "").TrimStart('/');
            attachContext.Attach.MaxMessageSize = 1024 * 1024;
            attachContext.Complete(new TargetLinkEndpoint(new QueueProcessor(queue, receive), attachContext.Link), 100);
        }
    }

    sealed class QueueProcessor(string queue, Action<string, byte[], string?, string?> receive) : IMessageProcessor
    {
        public int Credit => 100;

        public void Process(MessageContext messageContext)
        {
            var message = messageContext.Message;
            receive(queue, message.Body as byte[] ?? (message.BodySection as Data)?.Binary ?? [], message.Properties?.ContentType, message.Properties?.Subject);
            messageContext.Complete();
        }
    }

    /// <summary>Hands the listener each web socket the host accepted.</summary>
    sealed class WebSocketTransports : TransportProvider
    {
        public Channel<IAsyncTransport> Accepted { get; } = Channel.CreateUnbounded<IAsyncTransport>();

        public override async Task<IAsyncTransport> CreateAsync(Address address) => await Accepted.Reader.ReadAsync();
    }

    /// <summary>AMQP frames over a web socket's binary messages.</summary>
    sealed class WebSocketTransport(WebSocket socket) : IAsyncTransport
    {
        public TaskCompletionSource Closed { get; } = new(TaskCreationOptions.RunContinuationsAsynchronously);

        public void SetConnection(Connection connection) { }

        public async Task SendAsync(IList<ByteBuffer> bufferList, int listSize)
        {
            var bytes = new byte[listSize];
            var offset = 0;
            foreach (var buffer in bufferList)
            {
                Array.Copy(buffer.Buffer, buffer.Offset, bytes, offset, buffer.Length);
                offset += buffer.Length;
            }
            await socket.SendAsync(bytes, WebSocketMessageType.Binary, true, CancellationToken.None);
        }

        public async Task<int> ReceiveAsync(byte[] buffer, int offset, int count)
        {
            var result = await socket.ReceiveAsync(new ArraySegment<byte>(buffer, offset, count), CancellationToken.None);
            if (result.MessageType == WebSocketMessageType.Close) Close();
            return result.Count;
        }

        public void Send(ByteBuffer buffer) => SendAsync([buffer], buffer.Length).GetAwaiter().GetResult();

        public int Receive(byte[] buffer, int offset, int count) => ReceiveAsync(buffer, offset, count).GetAwaiter().GetResult();

        public void Close()
        {
            if (socket.State == WebSocketState.Open || socket.State == WebSocketState.CloseReceived)
                socket.CloseOutputAsync(WebSocketCloseStatus.NormalClosure, null, CancellationToken.None).ContinueWith(_ => { });
            Closed.TrySetResult();
        }
    }
}
