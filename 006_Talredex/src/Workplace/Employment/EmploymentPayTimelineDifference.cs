namespace Talredex.Workplace.Employment;

/// <summary>
///     Identifies an overlapping employment-pay value that differs between a home
///     employer and host contractor for reconciliation display.
/// </summary>
public sealed record EmploymentPayTimelineDifference(
	string Code,
	DateTime EffectiveDate,
	string HostValue,
	string HomeValue,
	DateTime? EffectiveThrough = null);
