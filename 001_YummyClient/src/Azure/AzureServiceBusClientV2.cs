using Azure.Messaging.ServiceBus;
using Yummy.Central;
using Yummy.Logging;
using Yummy.Serialisation;
using Yummy.Types;

namespace Talredex.Client.Azure;

/// <summary>
/// Sends the station's event and command records to the field app's Service Bus queue: one message
/// per record, its body the record in the serializer's format (content type set to match), its
/// message id the event or command id (so a resend is a duplicate the queue can drop) and its
/// subject the record kind. A failed send comes back as a failed result.
/// </summary>
public class AzureServiceBusClientV2(IYummySerializer serializer, ServiceBusSender sender, ILoggerFacade logger)
{
    public Task<ResultMessage> SendMessageAsync(Yummy.Central.EventRecord record) => send(record, record.EventId, nameof(EventRecord));

    public Task<ResultMessage> SendMessageAsync(CommandRecord record) => send(record, record.CommandId, nameof(CommandRecord));

    private async Task<ResultMessage> send<T>(T record, Guid id, string subject)
    {
        try
        {
            var message = new ServiceBusMessage(serializer.Serialize(record))
            {
                MessageId = id.ToString(),
                Subject = subject,
                ContentType = ContentType.GetFromSerializationMethod(serializer.SerializationMethod),
            };
            await sender.SendMessageAsync(message);
            return ResultMessage.Succeed($"{subject} {id} sent");
        }
        catch (Exception ex)
        {
            logger.Error(ex);
            return ResultMessage.Fail(ex.Message);
        }
    }
}
