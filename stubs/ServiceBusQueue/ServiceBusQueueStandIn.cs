// Stands in for an Azure Service Bus namespace (the server side) that 001's AzureEventStoreSyncer
// sends its event and command records to through AzureServiceBusClientV2. No Service Bus server runs
// here, so this is a ServiceBusClient (through the served package's own constructor for stand-ins)
// whose senders keep every message sent to a queue, in order, where a reader can take them.
using System.Collections.Concurrent;
using Azure.Messaging.ServiceBus;

namespace ServiceBusQueue;

/// <summary>
/// The queues of one stand-in namespace. CreateSender(queueName) gives a sender to that queue;
/// Messages(queueName) is what the queue has received. A queue can be told to refuse sends, as an
/// unreachable namespace would.
/// </summary>
public sealed class ServiceBusQueueStandIn : ServiceBusClient
{
    private readonly ConcurrentDictionary<string, ConcurrentQueue<ServiceBusMessage>> queues = new();
    private readonly ConcurrentDictionary<string, bool> refusing = new();

    public ServiceBusQueueStandIn(string fullyQualifiedNamespace = "servicebus.standin")
    {
        FullyQualifiedNamespace = fullyQualifiedNamespace;
    }

    public override string FullyQualifiedNamespace { get; }

    public override ServiceBusSender CreateSender(string queueOrTopicName) => new QueueSender(this, queueOrTopicName);

    public IReadOnlyList<ServiceBusMessage> Messages(string queueName) =>
        queues.TryGetValue(queueName, out var queue) ? queue.ToArray() : [];

    /// <summary>
    /// From now on sends to the queue fail (true) or go through again (false).
    /// </summary>
    public void Refuse(string queueName, bool refuse = true) => refusing[queueName] = refuse;

    private void Receive(string queueName, ServiceBusMessage message)
    {
        if (refusing.TryGetValue(queueName, out var refuse) && refuse)
        {
            throw new ServiceBusException($"The queue '{queueName}' refused the message.", ServiceBusFailureReason.ServiceCommunicationProblem);
        }
        queues.GetOrAdd(queueName, _ => new ConcurrentQueue<ServiceBusMessage>()).Enqueue(message);
    }

    private sealed class QueueSender(ServiceBusQueueStandIn owner, string queueName) : ServiceBusSender
    {
        public override string EntityPath => queueName;

        public override string FullyQualifiedNamespace => owner.FullyQualifiedNamespace;

        public override Task SendMessageAsync(ServiceBusMessage message, CancellationToken cancellationToken = default)
        {
            cancellationToken.ThrowIfCancellationRequested();
            owner.Receive(queueName, message);
            return Task.CompletedTask;
        }
    }
}
