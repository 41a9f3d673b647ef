using ProtoBuf;

namespace Yummy.Payroll;

/// <summary>
/// An amount of leave entitlement (see EntitlementType) for a payee with an employer: accrued
/// (positive), taken (negative) or a balance.
/// </summary>
[ProtoContract(SkipConstructor = true)]
public record PayeeAccrual(
	[property: ProtoMember(1)] int EmployeeId,
	[property: ProtoMember(2)] int ContractorId,
	[property: ProtoMember(3)] int EntitlementTypeId,
	[property: ProtoMember(4)] decimal Quantity);
