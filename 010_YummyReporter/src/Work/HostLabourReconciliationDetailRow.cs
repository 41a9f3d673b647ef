/*
 * Holds one row of a labour reconciliation report, setting host, imported and payslip quantities,
 * hours and amounts side by side for one date, organisation and comparison key.
 */
namespace Yummy.Reporter.Work;

/// <summary>
/// As a positional record it is immutable and compares by value across every parameter; the
/// per-source figures are nullable so a missing side can stay null, while PayslipDifference,
/// ComparisonKey, PayOutcome, Status and Cause are declared non-nullable.
/// </summary>
public sealed record HostLabourReconciliationDetailRow(
	DateTime WorkDate,
	string OrgCode,
	string? HostOrgCode,
	int? ContractorId,
	string? ContractorName,
	int? EmployerId,
	string ComparisonKey,
	string? DivisionCode,
	int? ActivityId,
	string? ActivityName,
	int? LocationId,
	string? LocationName,
	string PayOutcome,
	decimal? Rate,
	long? WorkerId,
	string? EmployeeName,
	string? HostSessionIds,
	string? ImportedSessionIds,
	string? PayslipSessionIds,
	string? HostPayOutcomes,
	string? ImportedPayOutcomes,
	string? PayslipPayOutcomes,
	string? HostRates,
	string? ImportedRates,
	string? PayslipRates,
	decimal? HostQuantity,
	decimal? ImportedQuantity,
	decimal? PayslipQuantity,
	decimal? HostHours,
	decimal? ImportedHours,
	decimal? PayslipHours,
	decimal? HostWorkAmount,
	decimal? ImportedWorkAmount,
	decimal? ImportDifference,
	decimal? PayslipAmount,
	decimal PayslipDifference,
	string Status,
	string Cause);
