/*
 * Compares two payroll-ready labour-cost sources, one Host and one imported Home, for one session
 * each, and returns every structural difference between them. Compare validates both sources, then
 * Project filters each source to its session, groups items by worker and turns each group into one
 * outcome. Workers are then matched by id. Workers found on only one side are reported as missing,
 * and matched pairs go to CompareWorker, which merges earnings components into keyed lines through
 * Lines and compares them. A single differences list is threaded through every helper, so entry
 * order follows the order of the calls.
 */
using System.Globalization;
using Yummy.Payroll;
using Yummy.Payroll.LabourCosts;

namespace Yummy.Work.Reporting;

/// <summary>
/// Structurally compares two independently payroll-ready Host/Home outcome
/// collections without requiring either source to use the other as truth.
/// </summary>
public static partial class HomeHostPayrollReadyComparer
{
    /// <summary>
    /// Absolute tolerance for decimal comparisons. For example, 10.000004 against 10.000009 differs
    /// by 0.000005, which is within tolerance, so nothing is recorded.
    /// </summary>
    private const decimal DecimalTolerance = 0.00001m;

    /// <summary>
    /// The session ids serve only to filter each source's pay items in Project. Items from other
    /// sessions are ignored without any difference being recorded.
    /// </summary>
    public static HomeHostPayrollReadyComparison Compare(
        int hostSessionId,
        HostLabourCostSourceResult host,
        int importedSessionId,
        HostLabourCostSourceResult imported)
    {
        ArgumentNullException.ThrowIfNull(host);
        ArgumentNullException.ThrowIfNull(imported);
        host.Validate();
        imported.Validate();
        // Runs after Validate on both sources. Either source at any other stage throws before any
        // comparison starts.
        if (host.CalculationStage != WorkerSessionPayCalculationStage.PayrollReady ||
            imported.CalculationStage != WorkerSessionPayCalculationStage.PayrollReady)
            throw new InvalidOperationException(
                "Both Home/Host sources must be independently payroll-ready.");

        // Project appends worker-id and duplicate problems first, so those entries come before
        // per-worker entries in the result.
        List<HomeHostPayrollReadyDifference> differences = [];
        IReadOnlyList<HomeHostPayrollReadyWorkerOutcome> hostOutcomes =
            Project(hostSessionId, host, true, differences);
        IReadOnlyList<HomeHostPayrollReadyWorkerOutcome> importedOutcomes =
            Project(importedSessionId, imported, false, differences);

        // Keys are unique because Project emits at most one outcome per WorkerId group, so
        // ToDictionary cannot hit a duplicate key here.
        Dictionary<long, HomeHostPayrollReadyWorkerOutcome> hostByWorker =
            hostOutcomes.ToDictionary(row => row.WorkerId);
        Dictionary<long, HomeHostPayrollReadyWorkerOutcome> importedByWorker =
            importedOutcomes.ToDictionary(row => row.WorkerId);

        // Worker ids are visited in ascending order for a deterministic result. With host {1,3}
        // and imported {3,4}, worker 1 is recorded as missing from imported, 3 is compared, and 4
        // is recorded as missing from host.
        foreach (long workerId in hostByWorker.Keys.Union(importedByWorker.Keys).OrderBy(value => value))
        {
            bool hasHost = hostByWorker.TryGetValue(workerId, out HomeHostPayrollReadyWorkerOutcome? hostRow);
            bool hasImported = importedByWorker.TryGetValue(workerId, out HomeHostPayrollReadyWorkerOutcome? importedRow);
            // The id came from the union of both key sets, so when the host lacks it the imported
            // row must exist.
            if (!hasHost)
            {
                differences.Add(Difference(
                    HomeHostPayrollReadyDifferenceKind.WorkerMissingFromHost,
                    workerId,
                    null,
                    importedRow!.EmployeeId,
                    null,
                    "missing",
                    "present"));
                continue;
            }

            if (!hasImported)
            {
                differences.Add(Difference(
                    HomeHostPayrollReadyDifferenceKind.WorkerMissingFromImported,
                    workerId,
                    hostRow!.EmployeeId,
                    null,
                    null,
                    "present",
                    "missing"));
                continue;
            }

            // Reached only when both sides hold an outcome for this worker.
            CompareWorker(differences, hostRow!, importedRow!);
        }

        HomeHostPayrollReadyComparison result = new(
            "home-host-payroll-ready-v1",
            hostSessionId,
            importedSessionId,
            hostOutcomes,
            importedOutcomes,
            differences);
        // Validation runs on the assembled result, and any failure propagates to the caller
        // instead of returning.
        result.Validate();
        return result;
    }

    /// <summary>
    /// hostSide chooses which column of each recorded difference (host or imported) gets the
    /// employee id and value, while the other column reads "not applicable".
    /// </summary>
    private static IReadOnlyList<HomeHostPayrollReadyWorkerOutcome> Project(
        int sessionId,
        HostLabourCostSourceResult source,
        bool hostSide,
        ICollection<HomeHostPayrollReadyDifference> differences)
    {
        HostLabourCostPayItem[] items = [.. source.Items.Where(item => item.PayItem.SessionId == sessionId)];
        // Items without a WorkerId cannot be matched across sides, so each one is reported on its
        // own and left out of the outcomes.
        foreach (HostLabourCostPayItem item in items.Where(item => item.WorkerId is null))
            differences.Add(Difference(
                hostSide
                    ? HomeHostPayrollReadyDifferenceKind.HostWorkerIdMissing
                    : HomeHostPayrollReadyDifferenceKind.ImportedWorkerIdMissing,
                null,
                hostSide ? item.PayItem.EmployeeId : null,
                hostSide ? null : item.PayItem.EmployeeId,
                null,
                hostSide ? "missing" : "not applicable",
                hostSide ? "not applicable" : "missing"));

        List<HomeHostPayrollReadyWorkerOutcome> outcomes = [];
        foreach (IGrouping<long, HostLabourCostPayItem> group in items
            .Where(item => item.WorkerId is not null)
            .GroupBy(item => item.WorkerId!.Value))
        {
            // Each worker's pay items are projected together and are expected to collapse into
            // exactly one outcome.
            IReadOnlyList<WorkerSessionPayOutcome> projected =
                WorkerSessionPayOutcomeProjector.FromGeneratedPayItems(
                    source.Scope.OrgCode,
                    group.Select(item => item.PayItem),
                    source.CalculationVersion,
                    source.ObservedAt);
            // Zero or several outcomes record the count and skip the worker. Because the worker is
            // then absent from this side's outcomes, Compare will also report it as missing from
            // this side if the other side has it.
            if (projected.Count != 1)
            {
                differences.Add(Difference(
                    HomeHostPayrollReadyDifferenceKind.DuplicateWorkerOutcome,
                    group.Key,
                    hostSide ? group.First().PayItem.EmployeeId : null,
                    hostSide ? null : group.First().PayItem.EmployeeId,
                    null,
                    hostSide ? projected.Count.ToString(CultureInfo.InvariantCulture) : "not applicable",
                    hostSide ? "not applicable" : projected.Count.ToString(CultureInfo.InvariantCulture)));
                continue;
            }

            WorkerSessionPayOutcome outcome = projected[0];
            // The employee id comes from the projected outcome's identity rather than from the raw
            // item, and earnings use the payroll-ready lens.
            outcomes.Add(new HomeHostPayrollReadyWorkerOutcome(
                group.Key,
                outcome.Identity.EmployeeId,
                outcome.IsFloored,
                WorkerSessionPayAmountAdapter.Project(
                    outcome,
                    WorkerSessionPayLens.PayrollReadyEarnings)));
        }

        return outcomes;
    }

    /// <summary>
    /// Compares the floor decision first, then each merged line in ordinal key order, then the
    /// overall earnings total.
    /// </summary>
    private static void CompareWorker(
        ICollection<HomeHostPayrollReadyDifference> differences,
        HomeHostPayrollReadyWorkerOutcome host,
        HomeHostPayrollReadyWorkerOutcome imported)
    {
        Add(differences, HomeHostPayrollReadyDifferenceKind.FloorDecision, host, imported, null,
            host.IsFloored, imported.IsFloored);
        IReadOnlyDictionary<string, ComparableLine> hostLines = Lines(host.Earnings);
        IReadOnlyDictionary<string, ComparableLine> importedLines = Lines(imported.Earnings);
        foreach (string lineKey in hostLines.Keys.Union(importedLines.Keys).OrderBy(value => value, StringComparer.Ordinal))
        {
            bool hasHostLine = hostLines.TryGetValue(lineKey, out ComparableLine? hostLine);
            bool hasImportedLine = importedLines.TryGetValue(lineKey, out ComparableLine? importedLine);
            if (!hasHostLine)
            {
                differences.Add(Difference(
                    HomeHostPayrollReadyDifferenceKind.LineMissingFromHost,
                    host.WorkerId, host.EmployeeId, imported.EmployeeId, lineKey,
                    "missing", "present"));
                // Line-level values cannot be compared when one side lacks the line, so only the
                // absence is recorded.
                continue;
            }

            if (!hasImportedLine)
            {
                differences.Add(Difference(
                    HomeHostPayrollReadyDifferenceKind.LineMissingFromImported,
                    host.WorkerId, host.EmployeeId, imported.EmployeeId, lineKey,
                    "present", "missing"));
                continue;
            }

            // Line count is compared exactly, while the decimal fields allow for DecimalTolerance.
            Add(differences, HomeHostPayrollReadyDifferenceKind.LineCount, host, imported, lineKey,
                hostLine!.Count, importedLine!.Count);
            AddDecimal(differences, HomeHostPayrollReadyDifferenceKind.Quantity, host, imported,
                lineKey, hostLine.Quantity, importedLine.Quantity);
            AddDecimal(differences, HomeHostPayrollReadyDifferenceKind.Rate, host, imported,
                lineKey, hostLine.Rate, importedLine.Rate);
            AddDecimal(differences, HomeHostPayrollReadyDifferenceKind.Hours, host, imported,
                lineKey, hostLine.Hours, importedLine.Hours);
            AddDecimal(differences, HomeHostPayrollReadyDifferenceKind.CalculatedAmount, host, imported,
                lineKey, hostLine.Calculated, importedLine.Calculated);
            AddDecimal(differences, HomeHostPayrollReadyDifferenceKind.PayableAmount, host, imported,
                lineKey, hostLine.Payable, importedLine.Payable);
            AddDecimal(differences, HomeHostPayrollReadyDifferenceKind.RoundingAdjustment, host, imported,
                lineKey, hostLine.Rounding, importedLine.Rounding);
        }

        // The total is checked even when every line matched, because Earnings.Amount is taken from
        // the assessment and not recomputed from the lines.
        AddDecimal(differences, HomeHostPayrollReadyDifferenceKind.EarningsTotal, host, imported,
            null, host.Earnings.Amount, imported.Earnings.Amount);
    }

    /// <summary>
    /// Builds the line key from four cleaned fields joined by "|". For example, Layer " Base ",
    /// Kind "Hourly", UnitName null and UnitMeasure "HR" give "base|hourly||hr". Components sharing
    /// a key merge into one line: quantity and hours are summed, the rate is kept only if it is
    /// uniform, and the three amounts are summed.
    /// </summary>
    private static IReadOnlyDictionary<string, ComparableLine> Lines(RecordedWorkAmountAssessment assessment) =>
        assessment.Components
            .GroupBy(component => string.Join("|",
                Clean(component.Layer),
                Clean(component.Kind),
                Clean(component.UnitName),
                Clean(component.UnitMeasure)))
            .ToDictionary(
                group => group.Key,
                group => new ComparableLine(
                    group.Count(),
                    SumNullable(group.Select(line => line.Quantity)),
                    Single(group.Select(line => line.Rate)),
                    SumNullable(group.Select(line => line.Hours)),
                    group.Sum(line => line.CalculatedAmount),
                    group.Sum(line => line.PayableAmount),
                    group.Sum(line => line.RoundingAdjustment)),
                StringComparer.Ordinal);

    /// <summary>
    /// Exact comparison through the type's default equality comparer, used for the floor flag and
    /// the line count. Nothing is recorded when the values are equal.
    /// </summary>
    private static void Add<T>(
        ICollection<HomeHostPayrollReadyDifference> differences,
        HomeHostPayrollReadyDifferenceKind kind,
        HomeHostPayrollReadyWorkerOutcome host,
        HomeHostPayrollReadyWorkerOutcome imported,
        string? lineKey,
        T hostValue,
        T importedValue)
    {
        if (!EqualityComparer<T>.Default.Equals(hostValue, importedValue))
            differences.Add(Difference(
                kind,
                host.WorkerId,
                host.EmployeeId,
                imported.EmployeeId,
                lineKey,
                Format(hostValue),
                Format(importedValue)));
    }

    /// <summary>
    /// A value present on only one side is always a difference, and two nulls count as equal. When
    /// both values are present, 1.00001 against 1.00002 differs by exactly 0.00001, which is not
    /// greater than the tolerance, so no difference is recorded.
    /// </summary>
    private static void AddDecimal(
        ICollection<HomeHostPayrollReadyDifference> differences,
        HomeHostPayrollReadyDifferenceKind kind,
        HomeHostPayrollReadyWorkerOutcome host,
        HomeHostPayrollReadyWorkerOutcome imported,
        string? lineKey,
        decimal? hostValue,
        decimal? importedValue)
    {
        if ((hostValue is null) != (importedValue is null) ||
            hostValue is not null && Math.Abs(hostValue.Value - importedValue!.Value) > DecimalTolerance)
            differences.Add(Difference(
                kind,
                host.WorkerId,
                host.EmployeeId,
                imported.EmployeeId,
                lineKey,
                Format(hostValue),
                Format(importedValue)));
    }

    /// <summary>
    /// A null line key is stored as an empty string, and the explanation text is chosen from the
    /// kind alone.
    /// </summary>
    private static HomeHostPayrollReadyDifference Difference(
        HomeHostPayrollReadyDifferenceKind kind,
        long? workerId,
        int? hostEmployeeId,
        int? importedEmployeeId,
        string? lineKey,
        string hostValue,
        string importedValue) =>
        new(
            kind,
            workerId,
            hostEmployeeId,
            importedEmployeeId,
            lineKey ?? string.Empty,
            hostValue,
            importedValue,
            Explanation(kind));

    /// <summary>
    /// Kinds not listed, such as LineCount, the two LineMissing kinds and DuplicateWorkerOutcome,
    /// fall through to the generic structure message.
    /// </summary>
    private static string Explanation(HomeHostPayrollReadyDifferenceKind kind) =>
        kind switch
        {
            HomeHostPayrollReadyDifferenceKind.FloorDecision =>
                "The two calculations made different piecework minimum-floor decisions.",
            HomeHostPayrollReadyDifferenceKind.Rate =>
                "The effective generated rate differs; inspect Home/Host employment and rate setup.",
            HomeHostPayrollReadyDifferenceKind.Quantity or HomeHostPayrollReadyDifferenceKind.Hours =>
                "The generated pay basis differs; inspect imported time or payable production evidence.",
            HomeHostPayrollReadyDifferenceKind.RoundingAdjustment =>
                "The payable rounding adjustment differs.",
            HomeHostPayrollReadyDifferenceKind.CalculatedAmount or
            HomeHostPayrollReadyDifferenceKind.PayableAmount or
            HomeHostPayrollReadyDifferenceKind.EarningsTotal =>
                "The generated payroll-ready amount differs as a consequence of the compared inputs or rules.",
            HomeHostPayrollReadyDifferenceKind.HostWorkerIdMissing or
            HomeHostPayrollReadyDifferenceKind.ImportedWorkerIdMissing or
            HomeHostPayrollReadyDifferenceKind.WorkerMissingFromHost or
            HomeHostPayrollReadyDifferenceKind.WorkerMissingFromImported =>
                "Worker identity is incomplete across Host and imported Home.",
            _ => "The generated payroll-ready line structure differs."
        };

    /// <summary>
    /// One unknown value makes the whole sum unknown. Empty input gives 0, because Any is false and
    /// the sum of nothing is zero.
    /// </summary>
    private static decimal? SumNullable(IEnumerable<decimal?> values)
    {
        decimal?[] all = [.. values];
        return all.Any(value => value is null) ? null : all.Sum(value => value!.Value);
    }

    /// <summary>
    /// Returns the single distinct value, or null when the rates vary or the input is empty. For
    /// example, [12.5, 12.5] gives 12.5, [12.5, 13] gives null, and all-null input gives null.
    /// </summary>
    private static decimal? Single(IEnumerable<decimal?> values)
    {
        decimal?[] distinct = [.. values.Distinct()];
        return distinct.Length == 1 ? distinct[0] : null;
    }

    /// <summary>
    /// Treats null, surrounding whitespace and letter case as equivalent, so such variations
    /// between the sources do not split a line into two keys.
    /// </summary>
    private static string Clean(string? value) => (value ?? string.Empty).Trim().ToLowerInvariant();

    /// <summary>
    /// Merged view of all components that share one line key. Quantity, Rate and Hours are null
    /// when any part is unknown, or, for Rate, when the parts disagree.
    /// </summary>
    private sealed record ComparableLine(
        int Count,
        decimal? Quantity,
        decimal? Rate,
        decimal? Hours,
        decimal Calculated,
        decimal Payable,
        decimal Rounding);
}
