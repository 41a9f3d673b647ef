/*
 * Collects validation findings for one home/host org pair, employer and date range, split into
 * pre-import issues and post-import signals, each with a kind, message and optional context
 * fields.
 */
namespace Yummy.Work.Reporting;

public sealed record HostedWorkValidationIssue(
	HostedWorkValidationIssueKind Kind,
	string Message,
	int? HostEmployeeId = null,
	long? WorkerId = null,
	int? HostSessionId = null,
	int? ImportedSessionId = null,
	DateTime? WorkDate = null,
	string? HostValue = null,
	string? HomeValue = null,
	string? EmployeeName = null,
	int? HomeEmployeeId = null,
	DateTime? WorkDateEnd = null);

public sealed record HostedWorkValidationResult(
	string HomeOrgCode,
	string HostOrgCode,
	int EmployerId,
	DateTime StartDate,
	DateTime EndDate,
	DateTime AsOfDate,
	IReadOnlyList<HostedWorkValidationIssue> PreImportIssues,
	IReadOnlyList<HostedWorkValidationIssue> PostImportSignals) {
	/// <summary>
	/// Checks only PreImportIssues: true if any has kind EmployeeMissingOnHost or
	/// ConfigurationError.
	/// </summary>
	public bool HasIdentityBlockers => PreImportIssues.Any(a => a.Kind is HostedWorkValidationIssueKind.EmployeeMissingOnHost
	                                                          or HostedWorkValidationIssueKind.ConfigurationError);
}
