/*
 * Builds a comparison diagnostic between performance-estimate and payroll-ready pay outcomes for
 * one organisation, contractor and work date. Build checks its scalar arguments, then
 * ValidateAndGroup materialises each outcome list, rejects any outcome from the wrong stage or
 * scope, and groups the rest by full identity. The union of both identity sets is sorted and
 * passed to CreateEntry, which marks each identity as ambiguous, missing on one side, or compared
 * through WorkerSessionPayOutcomeComparer. The entries and their comparisons then feed the summary
 * counts and totals, and the result also records the limits, timings and load failures.
 */
namespace Yummy.Payroll.LabourCosts;

/// <summary>
/// The business identity that must match across both calculation stages.
/// </summary>
public sealed record WorkerSessionPayIdentity(
    string SourceOrgCode,
    int SourceContractorId,
    int EmployeeId,
    int? SessionId,
    DateTime WorkDate,
    int? ActivityId,
    int? LocationId);

/// <summary>
/// Diagnostic for paired outcomes from real read-only contractor sessions.
/// A caller must provide both performance and payroll-ready outcomes from
/// a bounded session query, plus the uncapped count of sessions with the
/// strict rate evidence needed to estimate the response contract.
/// </summary>
public static class WorkerSessionPayDiagnosticBuilder
{
    /// <summary>
    /// Stamped as the first value of every diagnostic that Build returns.
    /// </summary>
    public const string Version = "worker-session-pay-diagnostic-v1";

    /// <summary>
    /// Any invalid argument throws before outcomes are enumerated, and any invalid outcome throws
    /// before entries are built, so a caller gets either a complete diagnostic or an exception,
    /// never a partial one.
    /// </summary>
    public static WorkerSessionPayDiagnostic Build(
        string sourceOrgCode,
        int sourceContractorId,
        DateTime workDate,
        int requestedSessionLimit,
        int availableRateCompleteSessionCount,
        int selectedSessionCount,
        long sessionQueryElapsedMilliseconds,
        long generatePayItemsElapsedMilliseconds,
        DateTimeOffset observedAt,
        IEnumerable<string>? sessionLoadFailures,
        IEnumerable<WorkerSessionPayOutcome> performanceOutcomes,
        IEnumerable<WorkerSessionPayOutcome> payrollReadyOutcomes)
    {
        if (string.IsNullOrWhiteSpace(sourceOrgCode))
        {
            throw new ArgumentException("A source organisation code is required.", nameof(sourceOrgCode));
        }

        // Inclusive bounds: 1 and 20 pass, while 0 and 21 throw.
        if (requestedSessionLimit is < 1 or > 20)
        {
            throw new ArgumentOutOfRangeException(
                nameof(requestedSessionLimit),
                "The real-session diagnostic must request between 1 and 20 sessions.");
        }

        // Only the upper bound is enforced here; the available count may exceed the limit and is
        // reported rather than rejected.
        if (selectedSessionCount > requestedSessionLimit)
        {
            throw new InvalidOperationException(
                "Selected sessions exceed the declared safety limit.");
        }

        // Both lists are fully validated before pairing, so one bad outcome in either list aborts
        // the whole build.
        var performanceGroups = ValidateAndGroup(
            performanceOutcomes,
            sourceOrgCode,
            sourceContractorId,
            workDate,
            WorkerSessionPayCalculationStage.PerformanceEstimate);
        var payrollGroups = ValidateAndGroup(
            payrollReadyOutcomes,
            sourceOrgCode,
            sourceContractorId,
            workDate,
            WorkerSessionPayCalculationStage.PayrollReady);

        // Union relies on record value equality, so an identity present on both sides yields a
        // single entry. Organisation, contractor and date are left out of the sort because
        // validation makes them equal at day level. Null ids sort before numbers, and identities
        // that differ only by time of day keep their input order because OrderBy is stable. An
        // identity found on only one side gets an empty array for the other side.
        var entries = performanceGroups.Keys
            .Union(payrollGroups.Keys)
            .OrderBy(item => item.SessionId)
            .ThenBy(item => item.EmployeeId)
            .ThenBy(item => item.ActivityId)
            .ThenBy(item => item.LocationId)
            .ToArray()
            .Select(identity => CreateEntry(
                identity,
                performanceGroups.GetValueOrDefault(identity) ?? [],
                payrollGroups.GetValueOrDefault(identity) ?? []))
            .ToArray();

        // Only entries with exactly one outcome on each side carry a comparison, so every hours
        // count and money total below covers paired identities only.
        var comparisons = entries
            .Where(item => item.Comparison is not null)
            .Select(item => item.Comparison!)
            .ToArray();

        // The six outcome counts count outcomes, not lines, and are taken from every grouped
        // outcome, including those in ambiguous or unpaired entries. Only the last two hours
        // counts require both hours values to be present. The payroll-precision count excludes
        // exact matches, so it counts only matches that appear once payroll rounding is applied. A
        // missing policy amount is added as zero.
        var summary = new WorkerSessionPayDiagnosticSummary(
            entries.Length,
            entries.Count(item => item.Status == WorkerSessionPayDiagnosticStatus.Exact),
            entries.Count(
                item => item.Status == WorkerSessionPayDiagnosticStatus.BaseExactWithAdjustments),
            entries.Count(
                item => item.Status == WorkerSessionPayDiagnosticStatus.PayableExactWithEvidenceDifferences),
            entries.Count(
                item => item.Status == WorkerSessionPayDiagnosticStatus.Different),
            entries.Count(
                item => item.Status == WorkerSessionPayDiagnosticStatus.MissingPerformance),
            entries.Count(
                item => item.Status == WorkerSessionPayDiagnosticStatus.MissingPayrollReady),
            entries.Count(
                item => item.Status == WorkerSessionPayDiagnosticStatus.AmbiguousIdentity),
            CountOutcomes(
                performanceGroups, WorkerSessionPayKind.Hourly),
            CountOutcomes(
                performanceGroups, WorkerSessionPayKind.PieceRateUnit),
            CountOutcomes(
                performanceGroups, WorkerSessionPayKind.MinimumFloor),
            CountOutcomes(
                payrollGroups, WorkerSessionPayKind.Hourly),
            CountOutcomes(
                payrollGroups, WorkerSessionPayKind.PieceRateUnit),
            CountOutcomes(
                payrollGroups, WorkerSessionPayKind.MinimumFloor),
            comparisons.Count(
                item => item.PerformanceHoursEvidence?.HasPolicyDifference == true),
            comparisons.Count(
                item => item.PayrollHoursBasisMatchesGenerated),
            comparisons.Count(
                item => item.PerformancePayrollEquivalentHours is { } equivalent &&
                        item.GeneratedHours is { } generated &&
                        !item.PayrollHoursBasisMatchesGenerated &&
                        item.PayrollHoursBasisMatchesGeneratedAtPayrollPrecision),
            comparisons.Count(
                item => item.PerformancePayrollEquivalentHours is { } equivalent &&
                        item.GeneratedHours is { } generated &&
                        !item.PayrollHoursBasisMatchesGeneratedAtPayrollPrecision),
            comparisons.Count(
                item => item.PerformanceHoursEvidence?.HasOverlappingTimes == true),
            comparisons.Count(
                item => item.PerformancePayablePolicyEvaluation?.CanUseResult == true),
            comparisons.Count(
                item => item.PerformancePayablePolicyEvaluation is { CanUseResult: false }),
            comparisons.Count(
                item => item.PolicyBasePayIsExact),
            comparisons.Count(
                item => item.PerformancePayablePolicyEvaluation?.CanUseResult == true &&
                        !item.PolicyBasePayIsExact),
            comparisons.Sum(item => item.PerformanceBasePay),
            comparisons.Sum(item => item.PayrollReadyBasePay),
            comparisons.Sum(item => item.PolicyBasePay ?? 0m),
            comparisons.Sum(item => item.AwardAdjustmentTotal),
            comparisons.Sum(item => item.PayrollReadyEarnings),
            comparisons.Sum(item => item.BasePayDifference),
            comparisons.Sum(item => item.PolicyBasePayDifference ?? 0m),
            comparisons.Sum(item => item.TotalEarningsDifference));

        // The day-level date is stored. The overflow flag is true only when more rate-complete
        // sessions existed than were selected: 35 available with 20 selected gives true, 20 with
        // 20 gives false. Null load failures become an empty array.
        return new WorkerSessionPayDiagnostic(
            Version,
            sourceOrgCode,
            sourceContractorId,
            workDate.Date,
            requestedSessionLimit,
            availableRateCompleteSessionCount,
            selectedSessionCount,
            availableRateCompleteSessionCount > selectedSessionCount,
            sessionQueryElapsedMilliseconds,
            generatePayItemsElapsedMilliseconds,
            observedAt,
            sessionLoadFailures?.ToArray() ?? [],
            entries,
            summary);
    }

    /// <summary>
    /// Returns each stage's outcomes keyed by identity. Duplicates are kept together in one array
    /// instead of being rejected, so CreateEntry can report them.
    /// </summary>
    private static Dictionary<WorkerSessionPayIdentity, WorkerSessionPayOutcome[]> ValidateAndGroup(
        IEnumerable<WorkerSessionPayOutcome> outcomes,
        string sourceOrgCode,
        int sourceContractorId,
        DateTime workDate,
        WorkerSessionPayCalculationStage stage)
    {
        ArgumentNullException.ThrowIfNull(outcomes);

        // Enumerated once so that validation and grouping see the same items, even when the source
        // is a deferred or single-pass query.
        var materialised = outcomes.ToArray();
        foreach (var outcome in materialised)
        {
            outcome.Validate();
            // Guards against the two lists being swapped or mixed, since each stage is grouped and
            // counted separately.
            if (outcome.Stage != stage)
            {
                throw new InvalidOperationException(
                    $"Expected only {stage} outcomes.");
            }

            // Only the date part is compared, so outcomes stamped at 08:00 and at 17:00 on the
            // declared day both pass.
            if (outcome.Identity.SourceOrgCode != sourceOrgCode ||
                outcome.Identity.SourceContractorId != sourceContractorId ||
                outcome.Identity.WorkDate.Date != workDate.Date)
            {
                throw new InvalidOperationException(
                    "Every diagnostic outcome must belong to the declared organisation, contractor and work date.");
            }
        }

        // Identities that repeat within one stage produce arrays longer than one, which
        // CreateEntry reports as AmbiguousIdentity.
        return materialised
            .GroupBy(item => item.Identity)
            .ToDictionary(grouping => grouping.Key, grouping => grouping.ToArray());
    }

    /// <summary>
    /// The checks run in a fixed order: ambiguity first, then a missing performance side, then a
    /// missing payroll-ready side. Two performance outcomes with no payroll-ready outcome are
    /// therefore reported as ambiguous, not as missing.
    /// </summary>
    private static WorkerSessionPayDiagnosticEntry CreateEntry(
        WorkerSessionPayIdentity identity,
        WorkerSessionPayOutcome[] performance,
        WorkerSessionPayOutcome[] payrollReady)
    {
        if (performance.Length > 1 || payrollReady.Length > 1)
        {
            return new WorkerSessionPayDiagnosticEntry(
                identity,
                WorkerSessionPayDiagnosticStatus.AmbiguousIdentity,
                performance,
                payrollReady,
                null,
                $"Identity has {performance.Length} performance and {payrollReady.Length} payroll-ready outcomes.");
        }

        if (performance.Length == 0)
        {
            return new WorkerSessionPayDiagnosticEntry(
                identity,
                WorkerSessionPayDiagnosticStatus.MissingPerformance,
                performance,
                payrollReady,
                null,
                "GeneratePayItems produced this outcome but the selected session query did not.");
        }

        if (payrollReady.Length == 0)
        {
            return new WorkerSessionPayDiagnosticEntry(
                identity,
                WorkerSessionPayDiagnosticStatus.MissingPayrollReady,
                performance,
                payrollReady,
                null,
                "The selected session query produced this outcome but GeneratePayItems did not.");
        }

        // Reached only when each side has exactly one outcome, so both indexes are valid.
        var comparison = WorkerSessionPayOutcomeComparer.Compare(
            performance[0],
            payrollReady[0]);
        // Base pay that matches exactly takes priority. It becomes Exact when the adjustment total
        // is zero and BaseExactWithAdjustments for any other total, negative totals included. When
        // base pay differs, a matching payable base gives PayableExactWithEvidenceDifferences, and
        // anything else is Different.
        var status = comparison.BasePayIsExact
            ? comparison.AwardAdjustmentTotal == 0m
                ? WorkerSessionPayDiagnosticStatus.Exact
                : WorkerSessionPayDiagnosticStatus.BaseExactWithAdjustments
            : comparison.BasePayableIsExact
                ? WorkerSessionPayDiagnosticStatus.PayableExactWithEvidenceDifferences
                : WorkerSessionPayDiagnosticStatus.Different;

        // The fallback arm covers only Different, because the three earlier statuses are matched
        // first. It formats the difference to two decimals, so a difference of 1.5 is shown as
        // "1.50".
        var reasonText = status switch
        {
            WorkerSessionPayDiagnosticStatus.Exact =>
                "Base session pay matches exactly and GeneratePayItems added no award adjustment.",
            WorkerSessionPayDiagnosticStatus.BaseExactWithAdjustments =>
                "Base session pay matches exactly; GeneratePayItems award adjustments are identified separately.",
            WorkerSessionPayDiagnosticStatus.PayableExactWithEvidenceDifferences =>
                "Payable base lines match, but supporting evidence differs: " +
                $"{string.Join(", ", comparison.DifferingEvidence)}.",
            _ =>
                $"Payable base differs by {comparison.BasePayDifference:0.00}; " +
                $"supporting evidence differs: {string.Join(", ", comparison.DifferingEvidence)}."
        };

        return new WorkerSessionPayDiagnosticEntry(
            identity,
            status,
            performance,
            payrollReady,
            comparison,
            reasonText);
    }

    /// <summary>
    /// An outcome counts once if any of its base session pay lines, as projected by
    /// WorkerSessionPayLens.BaseSessionPay, has the given kind. An outcome with three hourly lines
    /// adds one to the hourly count, and an outcome with both hourly and floor lines adds one to
    /// each count.
    /// </summary>
    private static int CountOutcomes(
        Dictionary<WorkerSessionPayIdentity, WorkerSessionPayOutcome[]> groups,
        WorkerSessionPayKind kind) =>
        groups.Values.SelectMany(static item => item)
            .Count(item => item.Select(WorkerSessionPayLens.BaseSessionPay)
                .Any(line => line.Kind == kind));
}
