/*
 * Converts event envelopes to storable records and back, in the same way as command records: the
 * body goes through RecordCoding and the stored serialization method. The record also keeps the
 * event's stream number.
 */
using Yummy.Serialisation;
using Yummy.Types;

namespace Yummy.Central;

/// <summary>
/// A domain event envelope in storable form, as the client event store keeps it until it is
/// synchronised.
/// </summary>
public class EventRecord
{
	public Guid EventId { get; set; }
	public string EventType { get; set; }
	public int EventStream { get; set; }
	public string OrgCode { get; set; }
	public string Username { get; set; }
	public string StationName { get; set; }
	public Guid? AggregateId { get; set; }
	public DateTimeOffset EventTime { get; set; }
	public string Data { get; set; }
	public SerializationMethod SerializationMethod { get; set; }

	public static EventRecord FromEnvelope(IEnvelope env, SerializationMethod method = SerializationMethod.JSON)
	{
		var body = env.GetMessage();
		// EventStream is read from the body when it is an IYummyEvent; any other message is stored
		// with stream 0.
		return new EventRecord
		{
			EventId = body.Id,
			EventType = env.BodyType,
			EventStream = body is IYummyEvent e ? e.EventStream : 0,
			OrgCode = env.OrgCode,
			Username = env.Username,
			StationName = env.StationName,
			AggregateId = env.AggregateId,
			EventTime = env.Time,
			Data = RecordCoding.Encode(body, method),
			SerializationMethod = method,
		};
	}

	public IEnvelope<T> ToEnvelope<T>() where T : IMessage
	{
		var body = Utils.GetSerializer(SerializationMethod).Deserialize<T>(Data);
		// EventTime goes back in as the envelope's time, so a round trip keeps the original
		// timestamp.
		return new Envelope<T>(body, EventType, OrgCode, Username, StationName, AggregateId, EventTime);
	}
}
