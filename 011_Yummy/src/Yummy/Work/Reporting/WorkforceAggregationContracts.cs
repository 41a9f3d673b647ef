/*
 * Defines immutable records for the outcome of syncing pay profiles of hosted workers between a
 * home and host org, and for host-side labour cost rows. A sync result holds per-worker items and
 * recomputes its counts from them on every access.
 */
namespace Yummy.Work.Reporting;

using Yummy.Payroll;

public sealed record HostedWorkPayProfileSyncResult(
    string? HomeOrgCode,
    string? HostOrgCode,
    int EmployerId,
    DateTime EffectiveDate,
    IReadOnlyList<HostedWorkPayProfileSyncItem> Items
)
{
    public int SuccessCount => Items.Count(a => a.Success);
    /// <summary>
    /// Successful items split on AlreadyApplied into reconciled and already matched, so these two
    /// counts always sum to SuccessCount. FailureCount ignores AlreadyApplied.
    /// </summary>
    public int ReconciledCount => Items.Count(a => a.Success && !a.AlreadyApplied);
    public int AlreadyMatchedCount => Items.Count(a => a.Success && a.AlreadyApplied);
    public int FailureCount => Items.Count(a => !a.Success);
}

public sealed record HostedWorkPayProfileSyncItem(
    long WorkerId,
    int HomeEmployeeId,
    int HostEmployeeId,
    string EmployeeName,
    string? EmploymentBasis,
    string? ClassificationLevel,
    decimal? CustomHourlyRateBase,
    bool Success,
    string? Message,
    bool AlreadyApplied = false
);

/// <summary>
/// A single allocation row produced for the host org when a home org allocates
/// time against another org's ministry/work.
/// </summary>
public sealed record HostLabourCostPayItem(
    PayItem PayItem,
    string? EmployeeName,
    string? ContractorName,
    string? DivisionCode,
    string? ActivityName,
    string? LocationName,
    string? HostOrgCode
)
{
    /// <summary>
    /// These are init-only and outside the positional parameters, so they stay null unless the
    /// creator sets them.
    /// </summary>
    public int? EmployerId { get; init; }
    public long? WorkerId { get; init; }
}
