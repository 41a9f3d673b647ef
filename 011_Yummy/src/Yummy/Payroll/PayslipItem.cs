using ProtoBuf;

namespace Yummy.Payroll;

/// <summary>
/// One line of a payslip. PayslipItemTypeId is one of PayslipItemTypes; tax and deductions are
/// negative amounts.
/// </summary>
[ProtoContract(SkipConstructor = true)]
public record PayslipItem(
	[property: ProtoMember(1)] int PayslipItemId,
	[property: ProtoMember(2)] int PayslipId,
	[property: ProtoMember(3)] int PayslipItemTypeId,
	[property: ProtoMember(4)] int? ActivityId,
	[property: ProtoMember(5)] string? Description,
	[property: ProtoMember(6)] decimal? Quantity,
	[property: ProtoMember(7)] decimal? Rate,
	[property: ProtoMember(8)] decimal Amount,
	[property: ProtoMember(9)] int? LocationId,
	[property: ProtoMember(10)] decimal? HoursWorked,
	[property: ProtoMember(11)] DateTime? WorkDate,
	[property: ProtoMember(12)] int? SessionId) : IPayCost
{
	int ICost.CostTypeId => PayslipItemTypeId;
	decimal ICost.Cost => Amount;
}
