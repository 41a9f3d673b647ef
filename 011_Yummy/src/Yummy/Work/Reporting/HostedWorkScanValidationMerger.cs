/*
 * Merges Home/Host validation issues, and optionally a Home/Host period comparison, into an
 * existing hosted-work scan result, returning new copies built with record `with` expressions.
 * Merge first checks that the validation and comparison match the scan's Home org, Host org and
 * employer (and, for the comparison, its period dates). It then turns issues and session
 * comparisons into action points, attaches them to matching employees and sessions, and recomputes
 * readiness and blocker/warning counts. Post-import signal codes stay in the action point lists
 * but are left out of session and scan readiness and counts. AddPostImportActionPoint appends one
 * point without touching readiness or the summary.
 */
#nullable enable

using Talredex.Work;

namespace Yummy.Work.Reporting;

/// <summary>
/// Adds Home/Host validation facts to a scan-only hosted-work result.
/// </summary>
public static class HostedWorkScanValidationMerger
{
    /// <summary>
    /// Points with this code count as post-import signals in IsPostImportSignal, so Merge lists
    /// them but leaves them out of session and scan readiness and counts.
    /// </summary>
    public const string AmbiguousImportedSessionLineageCode =
        "IMPORTED_SESSION_LINEAGE_AMBIGUOUS";

    /// <summary>
    /// Throws ArgumentNullException for a null scan or validation, and InvalidOperationException
    /// when either input describes a different scope. The scan passed in is not modified; a new
    /// result is returned.
    /// </summary>
    public static HostedWorkImportScanResult Merge(
        HostedWorkImportScanResult scan,
        HostedWorkValidationResult validation,
        HomeHostPeriodComparisonResult? periodComparison = null)
    {
        ArgumentNullException.ThrowIfNull(scan);
        ArgumentNullException.ThrowIfNull(validation);

        // Org codes compare case-insensitively, so "abc" and "ABC" match, while employer ids must
        // be exactly equal.
        if (!string.Equals(scan.HomeOrgCode, validation.HomeOrgCode, StringComparison.OrdinalIgnoreCase)
            || !string.Equals(scan.HostOrgCode, validation.HostOrgCode, StringComparison.OrdinalIgnoreCase)
            || scan.EmployerId != validation.EmployerId)
        {
            throw new InvalidOperationException("Hosted-work validation does not belong to this scan.");
        }

        // Only the date part of the period bounds is compared, so a comparison starting at a
        // different time of day on the same date still matches.
        if (periodComparison is not null
            && (!string.Equals(scan.HomeOrgCode, periodComparison.HomeOrgCode, StringComparison.OrdinalIgnoreCase)
                || !string.Equals(scan.HostOrgCode, periodComparison.HostOrgCode, StringComparison.OrdinalIgnoreCase)
                || scan.EmployerId != periodComparison.EmployerId
                || scan.StartDate.Date != periodComparison.PeriodStart.Date
                || scan.EndDate.Date != periodComparison.PeriodEnd.Date))
        {
            throw new InvalidOperationException("Home/Host value comparison does not belong to this scan.");
        }

        var preImportPoints = validation.PreImportIssues.Select(ToActionPoint).ToArray();
        var postImportPoints = validation.PostImportSignals.Select(ToActionPoint).ToArray();
        // Without a comparison the collection expression yields an empty array, so only validation
        // issues and signals are merged.
        var comparisonPoints = periodComparison is null
            ? []
            : periodComparison.Sessions.SelectMany(ToActionPoints).ToArray();
        var validationPoints = preImportPoints
            .Concat(postImportPoints)
            .Concat(comparisonPoints)
            .ToArray();
        // The dedup key leaves out severity, scope and recommendation. DistinctBy keeps the first
        // occurrence, so a point already on the scan wins over an identical validation point.
        var allScopeActionPoints = scan.ActionPoints
            .Concat(validationPoints)
            .DistinctBy(point => (point.Code, point.SourceSessionId, point.SourceEmployeeId, point.WorkerId, point.Message))
            .ToArray();

        var employees = scan.Employees.Select(employee =>
        {
            // Employees receive only pre-import points of Employee scope. A point matches on
            // source employee id or worker id, and the HasValue checks stop a null id from
            // matching an employee whose id is also null.
            var matchingPreImport = preImportPoints
                .Where(point => point.Scope == HostedWorkScanScope.Employee
                    && ((point.SourceEmployeeId.HasValue
                         && point.SourceEmployeeId == employee.SourceEmployeeId)
                        || (point.WorkerId.HasValue && point.WorkerId == employee.WorkerId)))
                .ToArray();
            var actionPoints = employee.ActionPoints
                .Concat(matchingPreImport)
                .DistinctBy(point => (point.Code, point.Message))
                .ToArray();
            return employee with
            {
                ActionPoints = actionPoints,
                Readiness = ApplyReadiness(employee.Readiness, actionPoints)
            };
        }).ToArray();

        var sessions = scan.Sessions.Select(session =>
        {
            // Sessions draw from all validation points (pre-import, post-import and comparison),
            // keeping those of Session scope whose source session id is set and equal.
            var matchingPreImport = validationPoints
                .Where(point => point.Scope == HostedWorkScanScope.Session
                    && point.SourceSessionId.HasValue
                    && point.SourceSessionId == session.SourceSessionId)
                .ToArray();
            var actionPoints = session.ActionPoints
                .Concat(matchingPreImport)
                .DistinctBy(point => (point.Code, point.Message))
                .ToArray();
            return session with
            {
                ActionPoints = actionPoints,
                Readiness = ApplyReadiness(session.Readiness, actionPoints.Where(point => !IsPostImportSignal(point)))
            };
        }).ToArray();

        // Counts are rebuilt from every scan-level point, including the scan's own earlier ones,
        // and replace the summary's previous counts rather than adding to them.
        var scanPoints = allScopeActionPoints
            .Where(point => !IsPostImportSignal(point))
            .ToArray();
        var blockerCount = scanPoints.Count(point => point.Severity == HostedWorkScanSeverity.Blocker);
        var warningCount = scanPoints.Count(point => point.Severity == HostedWorkScanSeverity.Warning);

        return scan with
        {
            Readiness = ApplyReadiness(scan.Readiness, scanPoints),
            Summary = scan.Summary with
            {
                BlockerCount = blockerCount,
                WarningCount = warningCount
            },
            Employees = employees,
            Sessions = sessions,
            ActionPoints = allScopeActionPoints
        };
    }

    /// <summary>
    /// The first code comes from ToActionPoint for HostSessionChangedAfterImport issues; the two
    /// HOME_HOST codes come from ToActionPoints.
    /// </summary>
    private static bool IsPostImportSignal(HostedWorkScanActionPoint point) =>
        point.Code is "HOST_SESSION_CHANGED_AFTER_IMPORT"
            or "HOME_HOST_WORK_DIFFERS"
            or "HOME_HOST_RATE_DIFFERS"
            or AmbiguousImportedSessionLineageCode;

    /// <summary>
    /// Adds a single point to the scan-level list and to matching sessions. Employees, readiness
    /// and the summary counts are left unchanged, so a blocker added here does not change
    /// readiness.
    /// </summary>
    public static HostedWorkImportScanResult AddPostImportActionPoint(
        HostedWorkImportScanResult scan,
        HostedWorkScanActionPoint actionPoint)
    {
        ArgumentNullException.ThrowIfNull(scan);
        ArgumentNullException.ThrowIfNull(actionPoint);

        // Unlike Merge, this dedup key ignores employee and worker ids, so a point differing only
        // in those ids is dropped as a duplicate.
        var allScopeActionPoints = scan.ActionPoints
            .Append(actionPoint)
            .DistinctBy(point => (point.Code, point.SourceSessionId, point.Message))
            .ToArray();
        var sessions = scan.Sessions.Select(session =>
        {
            // Sessions with a different source session id are returned as the same instance.
            if (session.SourceSessionId != actionPoint.SourceSessionId)
                return session;
            return session with
            {
                ActionPoints = session.ActionPoints
                    .Append(actionPoint)
                    .DistinctBy(point => (point.Code, point.Message))
                    .ToArray()
            };
        }).ToArray();

        return scan with
        {
            Sessions = sessions,
            ActionPoints = allScopeActionPoints
        };
    }

    /// <summary>
    /// Yields at most two points per session, work differences first, then rates. RateApprovalState
    /// differences fall into neither group, so a session differing only in approval state yields
    /// nothing.
    /// </summary>
    private static IEnumerable<HostedWorkScanActionPoint> ToActionPoints(HomeHostPeriodSessionComparison session)
    {
        var rates = session.RecordedEvidence.Differences
            .Where(difference => difference.Kind == HomeHostRecordedEvidenceDifferenceKind.EffectiveRate)
            .ToArray();
        var nonRateDifferences = session.RecordedEvidence.Differences
            .Where(difference => difference.Kind is not HomeHostRecordedEvidenceDifferenceKind.RateApprovalState
                and not HomeHostRecordedEvidenceDifferenceKind.EffectiveRate)
            .ToArray();
        // The length check keeps ComparisonPoint's differences[0] from running on an empty array.
        if (nonRateDifferences.Length > 0)
        {
            yield return ComparisonPoint(
                "HOME_HOST_WORK_DIFFERS",
                session.HostSessionId,
                nonRateDifferences,
                $"Host and imported Home Work differ in {nonRateDifferences.Length} value(s)",
                "Review the differences, then delete/re-import this session and scan it again.");
        }

        if (rates.Length > 0)
        {
            yield return RateComparisonPoint(
                "HOME_HOST_RATE_DIFFERS",
                session.HostSessionId,
                rates,
                "Host and imported Home rates differ",
                "Review the Host rate and Home pay setup; re-import and scan again after correcting the source.");
        }
    }

    private static HostedWorkScanActionPoint RateComparisonPoint(
        string code,
        int hostSessionId,
        IReadOnlyList<HomeHostRecordedEvidenceDifference> differences,
        string summary,
        string recommendation)
    {
        // Effective rates join the key only when both reference rates are missing. For example,
        // two "hr" differences with reference 20 on both sides but effective 21 and 22 form a
        // single group.
        var groups = differences
            .GroupBy(difference => new
            {
                difference.UnitKey,
                HostReferenceRate = difference.HostReferenceRate,
                ImportedReferenceRate = difference.ImportedReferenceRate,
                HostFallbackRate = difference.HostReferenceRate.HasValue || difference.ImportedReferenceRate.HasValue
                    ? null
                    : difference.HostEffectiveRate,
                ImportedFallbackRate = difference.HostReferenceRate.HasValue || difference.ImportedReferenceRate.HasValue
                    ? null
                    : difference.ImportedEffectiveRate
            })
            .OrderBy(group => group.Key.UnitKey, StringComparer.Ordinal)
            .ToArray();
        // Groups are ordered by unit key with ordinal comparison, and the first four become
        // examples; a blank unit key is labelled "rate".
        var examples = string.Join(" ", groups.Take(4).Select(group =>
            $"{(string.IsNullOrWhiteSpace(group.Key.UnitKey) ? "rate" : group.Key.UnitKey)}: {RateComparison(group.Key.HostReferenceRate, group.Key.ImportedReferenceRate, group.Key.HostFallbackRate, group.Key.ImportedFallbackRate)}."));
        // With six groups this appends " Plus 2 more rate combination(s)."
        if (groups.Length > 4)
            examples += $" Plus {groups.Length - 4} more rate combination(s).";
        // Rate points are always Session-scope warnings and carry no employee id, because the
        // groups can span several employees.
        return new HostedWorkScanActionPoint(
            code,
            HostedWorkScanSeverity.Warning,
            HostedWorkScanScope.Session,
            $"{summary} for {groups.Length} rate combination(s). {examples}",
            recommendation,
            SourceSessionId: hostSessionId);
    }

    /// <summary>
    /// When either reference rate is known, the reference rates are reported. Equal references mean
    /// the gap lies in worker-effective rates. Host 25 with Home missing gives "Host $25; Home rate
    /// unavailable".
    /// </summary>
    private static string RateComparison(
        decimal? hostReferenceRate,
        decimal? importedReferenceRate,
        decimal? hostFallbackRate,
        decimal? importedFallbackRate)
    {
        if (hostReferenceRate.HasValue || importedReferenceRate.HasValue)
        {
            return hostReferenceRate == importedReferenceRate
                ? $"reference {RateValue(hostReferenceRate)} on both; worker-effective rates differ"
                : $"Host {RateValue(hostReferenceRate)}; Home {RateValue(importedReferenceRate)}";
        }

        return $"reference rates unavailable; worker-effective Host {RateValue(hostFallbackRate)}; "
               + $"Home {RateValue(importedFallbackRate)}";
    }

    /// <summary>
    /// Shows up to four decimals and drops trailing zeros, so 25.5000 becomes "$25.5".
    /// </summary>
    private static string RateValue(decimal? rate) =>
        rate.HasValue ? $"${rate.Value:0.####}" : "rate unavailable";

    private static HostedWorkScanActionPoint ComparisonPoint(
        string code,
        int hostSessionId,
        IReadOnlyList<HomeHostRecordedEvidenceDifference> differences,
        string summary,
        string recommendation)
    {
        // The first difference's Host employee id becomes the point's SourceEmployeeId, even when
        // later differences belong to other employees.
        var first = differences[0];
        // Up to three differences are described; with five, " Plus 2 more." is appended.
        var examples = string.Join(" ", differences.Take(3).Select(difference =>
            $"{HostEmployeeLabel(difference)}, {DifferenceLabel(difference)}: "
            + $"Host {difference.HostValue}; imported {difference.ImportedValue}."));
        if (differences.Count > 3)
            examples += $" Plus {differences.Count - 3} more.";
        return new HostedWorkScanActionPoint(
            code,
            HostedWorkScanSeverity.Warning,
            HostedWorkScanScope.Session,
            $"{summary}. {examples}",
            recommendation,
            SourceSessionId: hostSessionId,
            SourceEmployeeId: first.HostEmployeeId);
    }

    private static string HostEmployeeLabel(HomeHostRecordedEvidenceDifference difference)
    {
        // A missing Host employee id is shown as "unknown", and the name is added only when it is
        // not blank.
        var id = difference.HostEmployeeId?.ToString() ?? "unknown";
        return string.IsNullOrWhiteSpace(difference.HostEmployeeName)
            ? $"Host employee {id}"
            : $"Host employee {id} ({difference.HostEmployeeName})";
    }

    private static string DifferenceLabel(HomeHostRecordedEvidenceDifference difference)
    {
        // The unit prefix carries a trailing space and hour kinds ignore it. A kind not listed
        // falls back to its enum name.
        var unit = string.IsNullOrWhiteSpace(difference.UnitKey) ? "" : $"{difference.UnitKey} ";
        return difference.Kind switch
        {
            HomeHostRecordedEvidenceDifferenceKind.OperationalHours => "worked hours",
            HomeHostRecordedEvidenceDifferenceKind.PayableHours => "payable hours",
            HomeHostRecordedEvidenceDifferenceKind.LunchHours => "lunch hours",
            HomeHostRecordedEvidenceDifferenceKind.Quantity => $"{unit}quantity".Trim(),
            HomeHostRecordedEvidenceDifferenceKind.QuantityBasis => $"{unit}quantity basis".Trim(),
            HomeHostRecordedEvidenceDifferenceKind.EffectiveRate => $"{unit}effective rate".Trim(),
            HomeHostRecordedEvidenceDifferenceKind.RateApprovalState => $"{unit}rate approval".Trim(),
            HomeHostRecordedEvidenceDifferenceKind.UnitMissingFromHost => $"{unit}unit".Trim(),
            HomeHostRecordedEvidenceDifferenceKind.UnitMissingFromImported => $"{unit}unit".Trim(),
            _ => difference.Kind.ToString()
        };
    }

    private static HostedWorkScanActionPoint ToActionPoint(HostedWorkValidationIssue issue)
    {
        // Any issue kind not listed maps to a Blocker HOME_HOST_PAY_PROFILE_DIFFERS at Employee
        // scope. BaseRateSettingMismatch has Employer scope, so it attaches to no employee or
        // session but still counts at scan level.
        var (code, severity, scope, recommendation) = issue.Kind switch
        {
            HostedWorkValidationIssueKind.MissingHostWorkerId => (
                "HOST_WORKER_ID_MISSING",
                HostedWorkScanSeverity.Blocker,
                HostedWorkScanScope.Employee,
                "Resolve the Host employee's Worker ID before importing."),
            HostedWorkValidationIssueKind.MissingHomeEmployee => (
                "HOME_EMPLOYEE_MISSING",
                HostedWorkScanSeverity.Blocker,
                HostedWorkScanScope.Employee,
                "Create or link the Home employee for this Employer before importing."),
            HostedWorkValidationIssueKind.BaseRateSettingMismatch => (
                "HOME_HOST_BASE_RATE_SETTING_DIFFERS",
                HostedWorkScanSeverity.Warning,
                HostedWorkScanScope.Employer,
                "Review the Employer's configured Home and Host base rates."),
            HostedWorkValidationIssueKind.HostSessionChangedAfterImport => (
                "HOST_SESSION_CHANGED_AFTER_IMPORT",
                HostedWorkScanSeverity.Warning,
                HostedWorkScanScope.Session,
                "Reconcile or re-import the changed Host session."),
            HostedWorkValidationIssueKind.HostEmploymentTimelineIssue => (
                "HOST_EMPLOYMENT_TIMELINE_NEEDS_REVIEW",
                HostedWorkScanSeverity.Blocker,
                HostedWorkScanScope.Employee,
                "Resolve the worker's Home and Host setup in People - Employment, then scan again."),
            HostedWorkValidationIssueKind.HomeEmploymentTimelineIssue => (
                "HOME_EMPLOYMENT_TIMELINE_NEEDS_REVIEW",
                HostedWorkScanSeverity.Blocker,
                HostedWorkScanScope.Employee,
                "Resolve the worker's Home and Host setup in People - Employment, then scan again."),
            _ => (
                "HOME_HOST_PAY_PROFILE_DIFFERS",
                HostedWorkScanSeverity.Blocker,
                HostedWorkScanScope.Employee,
                "Resolve the worker's Home and Host setup in People - Employment, then scan again.")
        };

        // The issue's own message is kept, and its Host session, Host employee and worker ids
        // become the point's source ids used for matching in Merge.
        return new HostedWorkScanActionPoint(
            code,
            severity,
            scope,
            issue.Message,
            recommendation,
            SourceSessionId: issue.HostSessionId,
            SourceEmployeeId: issue.HostEmployeeId,
            WorkerId: issue.WorkerId);
    }

    private static HostedWorkScanReadiness ApplyReadiness(
        HostedWorkScanReadiness existing,
        IEnumerable<HostedWorkScanActionPoint> points)
    {
        // Any blocker gives Blocked, otherwise any warning gives ReviewRequired. No points at all,
        // or only other severities, gives ReadyForAuthorityReview.
        var readiness = points.Any(point => point.Severity == HostedWorkScanSeverity.Blocker)
            ? HostedWorkScanReadiness.Blocked
            : points.Any(point => point.Severity == HostedWorkScanSeverity.Warning)
                ? HostedWorkScanReadiness.ReviewRequired
                : HostedWorkScanReadiness.ReadyForAuthorityReview;
        // Taking the larger underlying enum value means a merge never replaces the existing
        // readiness with a lower-valued one.
        return (HostedWorkScanReadiness)Math.Max((int)existing, (int)readiness);
    }
}
