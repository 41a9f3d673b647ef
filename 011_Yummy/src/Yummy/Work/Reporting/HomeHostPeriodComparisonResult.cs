/*
 * Holds the result of comparing Home and Host session records over a date period, plus a
 * per-session decision made after import. The period result gathers per-session comparisons, and
 * each one wraps recorded evidence whose difference flags drive its match properties and the
 * period's counts. Each Validate method throws InvalidOperationException at the first rule that
 * fails. The period result validates each session's evidence before checking that session against
 * the period.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Yummy.Work.Reporting;

public sealed record HomeHostPeriodSessionComparison(
    DateTime WorkDate,
    int HostSessionId,
    int ImportedSessionId,
    HomeHostRecordedEvidenceComparison RecordedEvidence)
{
    /// <summary>
    /// A session whose evidence reports payable differences counts toward DifferentSessionCount;
    /// approval differences are tracked separately.
    /// </summary>
    public bool ValuesMatch => !RecordedEvidence.HasPayableDifferences;
    public bool ApprovalMatches => !RecordedEvidence.HasRateApprovalDifference;
}

public sealed record HomeHostPeriodComparisonResult(
    string CalculationVersion,
    string HomeOrgCode,
    string HostOrgCode,
    int EmployerId,
    DateTime PeriodStart,
    DateTime PeriodEnd,
    DateTimeOffset ObservedAt,
    string HostProjectionVersion,
    string HomeProjectionVersion,
    IReadOnlyList<HomeHostPeriodSessionComparison> Sessions)
{
    public const string CurrentCalculationVersion = "home-host-period-comparison-v1";
    /// <summary>
    /// Both counts enumerate Sessions on every access, and LINQ Count throws if Sessions is null.
    /// </summary>
    public int DifferentSessionCount => Sessions.Count(session => !session.ValuesMatch);
    public int ApprovalDifferenceSessionCount => Sessions.Count(session => !session.ApprovalMatches);

    public void Validate()
    {
        // Versions must match exactly, and org codes must be non-blank and differ ignoring case,
        // so "abc" against "ABC" is rejected. Periods compare dates only, so start equal to end is
        // a valid one-day period.
        if (CalculationVersion != CurrentCalculationVersion ||
            string.IsNullOrWhiteSpace(HomeOrgCode) ||
            string.IsNullOrWhiteSpace(HostOrgCode) ||
            string.Equals(HomeOrgCode, HostOrgCode, StringComparison.OrdinalIgnoreCase) ||
            EmployerId <= 0 || PeriodStart.Date > PeriodEnd.Date ||
            string.IsNullOrWhiteSpace(HostProjectionVersion) ||
            string.IsNullOrWhiteSpace(HomeProjectionVersion) || Sessions == null)
        {
            throw new InvalidOperationException(
                "A complete Home/Host period comparison is required.");
        }

        foreach (var session in Sessions)
        {
            if (session.RecordedEvidence == null) throw new InvalidOperationException(
                "Recorded session evidence is required.");
            // The evidence's own exception is raised before the period and id checks below run.
            session.RecordedEvidence.Validate();
            // Bounds are inclusive on both ends, and the session ids must equal those stored in
            // its evidence.
            if (session.WorkDate.Date < PeriodStart.Date ||
                session.WorkDate.Date > PeriodEnd.Date ||
                session.HostSessionId != session.RecordedEvidence.HostSessionId ||
                session.ImportedSessionId != session.RecordedEvidence.ImportedSessionId)
            {
                throw new InvalidOperationException(
                    "A session comparison is outside or inconsistent with its period.");
            }
        }
    }
}

public sealed record HomeHostPostImportDecision(
    string CalculationVersion,
    int HostSessionId,
    int ImportedSessionId,
    bool HostEvidenceChangedAfterImport,
    HomeHostPostImportStatus Status,
    HomeHostPostImportResolution Resolution,
    string Title,
    string Summary,
    IReadOnlyList<string> Causes)
{
    public const string CurrentCalculationVersion = "home-host-post-import-decision-v1";
    /// <summary>
    /// Validate guarantees this is false exactly when Status is Match.
    /// </summary>
    public bool RequiresAction => Resolution != HomeHostPostImportResolution.None;

    public void Validate()
    {
        // Causes must not be null but may be empty.
        if (CalculationVersion != CurrentCalculationVersion || HostSessionId <= 0 ||
            ImportedSessionId <= 0 || string.IsNullOrWhiteSpace(Title) ||
            string.IsNullOrWhiteSpace(Summary) || Causes == null)
        {
            throw new InvalidOperationException(
                "A complete Home/Host post-import decision is required.");
        }
        // A Match status with any resolution other than None fails, and so does a non-Match status
        // with None.
        if ((Status == HomeHostPostImportStatus.Match) !=
            (Resolution == HomeHostPostImportResolution.None))
        {
            throw new InvalidOperationException(
                "A matching comparison cannot require repair and a difference must require action.");
        }
    }
}
