/*
 * Records the result of checking whether hosted work for one employer is ready to import, covering
 * a Home and a Host organisation over a date period, as session and worker counts plus a list of
 * issues. Readiness and the blocker and warning counts are worked out from the issues' severities
 * on every read rather than stored.
 */
using Yummy.Performance;

namespace Yummy.Work.Reporting;

public sealed record HostedWorkImportReadinessResult(
    string CalculationVersion,
    string HomeOrgCode,
    string HostOrgCode,
    int EmployerId,
    DateTime PeriodStart,
    DateTime PeriodEnd,
    DateTimeOffset ObservedAt,
    string RecordedWorkProjectionVersion,
    int SessionCount,
    int WorkerCount,
    IReadOnlyList<HostedWorkImportReadinessIssue> Issues)
{
    public const string CurrentCalculationVersion = "hosted-work-import-readiness-v1";

    /// <summary>
    /// Ready when no issue is a blocker, so an empty list is ready and warnings alone never block.
    /// </summary>
    public bool IsReady => Issues.All(static issue =>
        issue.Severity is not HostedWorkImportReadinessSeverity.Blocker);

    public int BlockerCount => Issues.Count(static issue =>
        issue.Severity == HostedWorkImportReadinessSeverity.Blocker);

    /// <summary>
    /// An issue whose severity is neither Blocker nor Warning counts toward neither total.
    /// </summary>
    public int WarningCount => Issues.Count(static issue =>
        issue.Severity == HostedWorkImportReadinessSeverity.Warning);

    public void Validate()
    {
        if (CalculationVersion != CurrentCalculationVersion
            || string.IsNullOrWhiteSpace(HomeOrgCode)
            || string.IsNullOrWhiteSpace(HostOrgCode)
            || EmployerId <= 0
            || PeriodStart.Date > PeriodEnd.Date
            || string.IsNullOrWhiteSpace(RecordedWorkProjectionVersion)
            || SessionCount < 0
            || WorkerCount < 0
            || Issues is null)
        {
            throw new InvalidOperationException(
                "A complete Hosted Work import-readiness result is required.");
        }

        // The comparison ignores case, so "ab" and "AB" count as the same organisation and are
        // rejected.
        if (string.Equals(HomeOrgCode, HostOrgCode, StringComparison.OrdinalIgnoreCase))
        {
            throw new InvalidOperationException(
                "Hosted Work readiness requires different Home and Host organisations.");
        }
    }
}

/// <summary>
/// Only Message is required text; the other identifiers are nullable, so an issue may point at a
/// session, a Host employee, a worker or a Home employee.
/// </summary>
public sealed record HostedWorkImportReadinessIssue(
    HostedWorkImportReadinessIssueKind Kind,
    HostedWorkImportReadinessSeverity Severity,
    DateTime WorkDate,
    int? HostSessionId,
    WorkSourceTable? Source,
    int? HostEmployeeId,
    long? WorkerId,
    int? HomeEmployeeId,
    string? EmployeeName,
    string Message,
    string? Resolution);
