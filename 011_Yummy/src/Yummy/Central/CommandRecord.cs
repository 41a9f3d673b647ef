/*
 * Converts command envelopes to storable records and back. FromEnvelope copies the sender details
 * and encodes the body through RecordCoding, saving the method beside the text. ToEnvelope decodes
 * the text with that saved method and rebuilds the envelope.
 */
using Yummy.Serialisation;
using Yummy.Types;

namespace Yummy.Central;

/// <summary>
/// A command envelope in storable form: the sender details beside the body, encoded as text with
/// SerializationMethod.
/// </summary>
public class CommandRecord
{
	/// <summary>
	/// Taken from the body's Id, not from the envelope.
	/// </summary>
	public Guid CommandId { get; set; }
	public string CommandType { get; set; }
	public string OrgCode { get; set; }
	public string Username { get; set; }
	public string StationName { get; set; }
	public Guid? AggregateId { get; set; }
	public DateTimeOffset Time { get; set; }
	public string Data { get; set; }
	public string? StatusMessage { get; set; }
	public SerializationMethod SerializationMethod { get; set; }

	public static CommandRecord FromEnvelope(IEnvelope env, SerializationMethod method = SerializationMethod.JSON)
	{
		var body = env.GetMessage();
		return new CommandRecord
		{
			CommandId = body.Id,
			CommandType = env.BodyType,
			OrgCode = env.OrgCode,
			Username = env.Username,
			StationName = env.StationName,
			AggregateId = env.AggregateId,
			Time = env.Time,
			Data = RecordCoding.Encode(body, method),
			SerializationMethod = method,
		};
	}

	public IEnvelope<T> ToEnvelope<T>() where T : IMessage
	{
		// The caller picks T; the stored CommandType is not used to choose it.
		var body = Utils.GetSerializer(SerializationMethod).Deserialize<T>(Data);
		return new Envelope<T>(body, CommandType, OrgCode, Username, StationName, AggregateId, Time);
	}
}

internal static class RecordCoding
{
	/// <summary>
	/// Encodes with the body's runtime type, since protobuf needs the concrete contract.
	/// </summary>
	public static string Encode(object body, SerializationMethod method)
	{
		var serializer = Utils.GetSerializer(method);
		// Closing the generic method over the runtime type gives the serializer the concrete
		// contract, even when the body arrives typed as object.
		var encode = typeof(IYummySerializer).GetMethod(nameof(IYummySerializer.SerializeToString))!.MakeGenericMethod(body.GetType());
		try
		{
			return (string)encode.Invoke(serializer, new[] { body })!;
		}
		catch (System.Reflection.TargetInvocationException e) when (e.InnerException is not null)
		{
			// Unwraps the reflection wrapper so callers see the serializer's own exception.
			throw e.InnerException;
		}
	}
}
