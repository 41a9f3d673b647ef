/*
 * Protobuf-serializable record of one pay rate, naming location, division, activity, unit and
 * session, with a rate and a pay-by code.
 */
using ProtoBuf;

namespace Yummy.Performance;

[ProtoContract]
public record ClientUnitPayRate
{
	[ProtoMember(1)]
	public int LocationId { get; init; }
	[ProtoMember(2)]
	public string DivisionCode { get; init; }
	[ProtoMember(3)]
	public int ActivityId { get; init; }
	[ProtoMember(4)]
	public string UnitName { get; init; }
	[ProtoMember(5)]
	public string SessionTitle { get; init; }
	[ProtoMember(6)]
	public double Rate { get; init; }
	[ProtoMember(7)]
	public int PayBy { get; init; }

	/// <summary>
	/// Private parameterless constructor lets protobuf-net create instances when deserializing.
	/// </summary>
	ClientUnitPayRate()
	{ }

	/// <summary>
	/// Parameter order puts unitName before activityId, unlike the member numbers, so positional
	/// arguments need care.
	/// </summary>
	public ClientUnitPayRate(int locationId,
		string divisionCode,
		string unitName,
		int activityId,
		string sessionTitle,
		double rate,
		int payBy)
	{
		LocationId = locationId;
		DivisionCode = divisionCode;

		UnitName = unitName;
		ActivityId = activityId;
		SessionTitle = sessionTitle;
		Rate = rate;
		PayBy = payBy;
	}
}
