/*
 * Converts between typed postcards and flat event records that hold their body as JSON text, and
 * maps message type names to one of three domain types by prefix. FromPostcard serializes the body
 * and fills the unknown positions with -1. ToPostcard deserializes Data with the shared Talredex
 * options.
 */
namespace Talredex;

using System.Linq;
using System.Text.Json;

public record EventRecord(
    long? GlobalPositionId,
    Guid MessageGuid,
    string OrgCode,
    string Data,
    Guid DeviceId,
    string MessageType,
    string DomainType,
    Guid AggregateId,
    DateTimeOffset EventTime,
    DateTimeOffset? ServerSyncTime,
    long DomainPosition,
    long AggregatePosition,
    long MessagePosition)
{
    public static string[] OfficialDomainTypes { get; private set; } = ["device", "asset", "servicerecord"];

    public Postcard<T> ToPostcard<T>() where T : IEvent
    {
        var payload = JsonSerializer.Deserialize<T>(Data, TalredexJsonSerializer.Options);
        // Records built by FromPostcard have a null GlobalPositionId, so the postcard made from
        // them has no stream version.
        var streamPosition = GlobalPositionId.HasValue ? new EventSource.EventStreamVersion(GlobalPositionId.Value, DomainPosition, AggregatePosition, MessagePosition) : null;
        var postcard = new Postcard<T>(MessageGuid, MessageType, OrgCode, DeviceId, EventTime, payload!, streamPosition);
        return postcard;
    }

    public static string GetAggregateType<T>(T msg) where T : IEvent
    {
        // Uses the name of the type argument T, not the runtime type of msg.
        return GetDomainType(typeof(T).Name)!;
    }

    public static string? GetDomainType(string messageType)
    {
        var typename = messageType.ToLower();
        // The prefix match ignores case and the first entry wins: "DeviceAdded" gives "device",
        // and a name that matches no entry gives null.
        return OfficialDomainTypes.FirstOrDefault(a => typename.ToLower().StartsWith(a));
    }

    public static EventRecord FromPostcard<T>(IPostcard<T> card) where T : IEvent
    {
        var payload = card.Body;
        // Serializing as object writes the properties of the body's runtime type, not only those
        // of T.
        var body = JsonSerializer.Serialize<object>(payload, TalredexJsonSerializer.Options);
        var aggregateId = payload.GetAggregateId();
        var domain = GetDomainType(card.MessageType);
        // Payloads that don't implement IUseConcurrency get -1 here.
        var position = (payload is IUseConcurrency u) ? u.MessagePosition : -1L;
        var eventRecord = new EventRecord(null, card.MessageGuid, card.OrgCode,
            body, card.DeviceId, card.MessageType, domain!, aggregateId, card.CreatedAt,
            DateTimeOffset.Now, -1L, -1L, position);
        return eventRecord;
    }
}
