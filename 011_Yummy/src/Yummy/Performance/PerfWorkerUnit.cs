using ProtoBuf;

namespace Yummy.Performance;

/// <summary>
/// One kind of unit a worker produced in a session, with its quantities in each pay variant
/// (kgs, outers, inners) and the rate paid on the variant chosen by PayBy (none until a rate is set).
/// </summary>
[ProtoContract(SkipConstructor = true)]
public class PerfWorkerUnit
{
	public PerfWorkerUnit(int unitId, string unitName, PayVariantQuantity[] payVariants, int? payBy, decimal? rate)
	{
		UnitId = unitId;
		UnitName = unitName;
		PayVariants = payVariants;
		PayBy = payBy;
		Rate = rate;
	}

	[ProtoMember(1)] public int UnitId { get; private set; }
	[ProtoMember(2)] public string UnitName { get; private set; }
	[ProtoMember(3)] public PayVariantQuantity[] PayVariants { get; private set; }
	[ProtoMember(4)] public int? PayBy { get; private set; }
	[ProtoMember(5)] public decimal? Rate { get; private set; }

	/// <summary>
	/// The quantity of the variant paid on; zero when the unit has none of it.
	/// </summary>
	public decimal PayableQty => PayVariants.FirstOrDefault(a => a.PayById == PayBy)?.Quantity ?? 0;

	public string? PayableVariantName => PayVariants.FirstOrDefault(a => a.PayById == PayBy)?.Name;

	/// <summary>
	/// Piece pay for the unit: payable quantity at the rate, nothing while no rate is set.
	/// </summary>
	public decimal Pay => (PayableQty * Rate) ?? 0;

	/// <summary>
	/// The unit with the variant it is paid by, as a pay line describes it: "Strawberry (punnet)".
	/// </summary>
	public string GetUnitNameVariantString()
		=> string.IsNullOrWhiteSpace(PayableVariantName) ? UnitName : $"{UnitName} ({PayableVariantName})";

	public void SetRate(decimal? rate, int payBy)
	{
		Rate = rate;
		PayBy = payBy;
	}
}
