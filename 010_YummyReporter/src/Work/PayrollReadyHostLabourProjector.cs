/*
 * Builds a payroll-ready host labour report from a host labour cost source. Pay items are first
 * indexed by worker-session identity to keep their descriptive details. They are then turned into
 * pay outcomes stamped with the source's calculation stage and broken into pay lines. Lines
 * sharing the same host, day, contractor, activity, location, pay kind, item type, unit and rate
 * are merged into one row, and the rows are sorted and validated.
 */
using System;

using Yummy.Payroll;
using Yummy.Payroll.LabourCosts;
using Yummy.Work.Reporting;

namespace Yummy.Reporter.Work;
/// <summary>Payroll projection derived from host cost source items.</summary>
public static class PayrollReadyHostLabourProjector
{
    /// <summary>Projects a host cost source result deterministically.</summary>
    public static PayrollReadyHostLabourReport Project(HostLabourCostSourceResult source)
    {
        ArgumentNullException.ThrowIfNull(source);
        source.Validate();
        // When several items share an identity, the first one's details are kept for all of them.
        var metadata = source.Items.GroupBy(item => Identity(source.Scope.OrgCode, item.PayItem)).ToDictionary(group => group.Key, group => group.First());
        var payItems = source.Items.Select(item => item.PayItem);
        var outcomes = WorkerSessionPayOutcomeProjector.FromGeneratedPayItems(source.Scope.OrgCode,
            payItems, source.CalculationVersion, source.ObservedAt).Select(outcome => outcome with { Stage = source.CalculationStage }).ToArray();
        var lines = outcomes.SelectMany(outcome =>
        {
            // The dictionary indexer throws if an outcome's identity matches no source item, so
            // identities built here must match those the outcome projector produces.
            var detail = metadata[outcome.Identity];
            return outcome.Select(WorkerSessionPayLens.Line).Select(line => new { Outcome = outcome, Line = line, Detail = detail });
        });
        // Each group becomes a row. WorkerCount counts distinct employees, SessionCount counts
        // distinct sessions and SourceLineCount counts lines. Amounts and rounding are summed, and
        // IsFloored is true if any outcome was floored. For example, three lines from two
        // employees in two sessions give 2, 2 and 3.
        var rows = lines.GroupBy(item => new
        {
            item.Detail.HostOrgCode, WorkDate = item.Line.Identity.WorkDate.Date, item.Line.Identity.SourceContractorId, item.Detail.ContractorName,
            item.Detail.DivisionCode, item.Line.Identity.ActivityId, item.Detail.ActivityName, item.Line.Identity.LocationId, item.Detail.LocationName,
            item.Line.Layer, item.Line.Kind, item.Line.PayItemTypeId, item.Line.PayItemTypeName, item.Line.UnitName, QuantityBasis = QuantityBasis(item.Line), item.Line.Rate
        }).Select(group => new PayrollReadyHostLabourRow(source.SourceStage, source.Scope.OrgCode, group.Key.HostOrgCode, group.Key.WorkDate, group.Key.SourceContractorId, group.Key.ContractorName,
            group.Key.DivisionCode, group.Key.ActivityId, group.Key.ActivityName, group.Key.LocationId, group.Key.LocationName, PayOutcome(group.Key.Kind), group.Key.PayItemTypeId, group.Key.PayItemTypeName,
            group.Key.UnitName, group.Key.QuantityBasis, group.Key.Rate, group.Select(item => item.Line.Identity.EmployeeId).Distinct().Count(),
            group.Select(item => item.Line.Identity.SessionId).Distinct().Count(), group.Count(), SumNullable(group.Select(item => item.Line.Quantity)), SumNullable(group.Select(item => item.Line.Hours)),
            group.Sum(item => item.Line.PayableAmount), group.Sum(item => item.Line.RoundingAdjustment), group.Any(item => item.Outcome.IsFloored == true))
            { EmployerId = group.Select(item => item.Detail.EmployerId).FirstOrDefault(value => value != null) })
            .OrderBy(row => row.WorkDate).ThenBy(row => row.ActivityName, StringComparer.OrdinalIgnoreCase).ThenBy(row => row.LocationName, StringComparer.OrdinalIgnoreCase)
            .ThenBy(row => row.PayOutcome, StringComparer.OrdinalIgnoreCase).ThenBy(row => row.QuantityBasis, StringComparer.OrdinalIgnoreCase).ThenBy(row => row.Rate).ToArray();
        // Validation runs again on the finished report, so a bad projection throws rather than
        // being returned.
        var report = new PayrollReadyHostLabourReport(source, rows);
        report.Validate();
        return report;
    }

    /// <summary>
    /// A null WorkDate becomes default(DateTime), so every undated item for the same session shares
    /// one identity.
    /// </summary>
    private static WorkerSessionPayIdentity Identity(string orgCode, PayItem item) => new(orgCode, item.ContractorId, item.EmployeeId, item.SessionId, (item.WorkDate ?? default).Date, item.ActivityId, item.LocationId);
    /// <summary>
    /// A kind without an explicit label falls back to its enum name.
    /// </summary>
    private static string PayOutcome(WorkerSessionPayKind kind) => kind switch
    {
        WorkerSessionPayKind.MinimumFloor => "Minimum floor",
        WorkerSessionPayKind.PieceRateUnit => "Piece rate",
        WorkerSessionPayKind.Hourly => "Hourly work",
        WorkerSessionPayKind.Shift => "Shift adjustment",
        WorkerSessionPayKind.Overtime => "Overtime",
        WorkerSessionPayKind.ToilOrFlex => "TOIL / flex",
        WorkerSessionPayKind.OtherEarning => "Other earning",
        _ => kind.ToString()
    };
    /// <summary>
    /// A non-blank UnitMeasure wins after trimming, so " kg " gives "kg". If it is blank,
    /// time-based kinds give "hours"; other kinds use the trimmed UnitName, such as "bins" for
    /// piece rate, or "units" when that is blank too.
    /// </summary>
    private static string QuantityBasis(WorkerSessionPayLine line) => string.IsNullOrWhiteSpace(line.UnitMeasure) ? line.Kind is WorkerSessionPayKind.Hourly or WorkerSessionPayKind.MinimumFloor or WorkerSessionPayKind.Shift or WorkerSessionPayKind.Overtime or WorkerSessionPayKind.ToilOrFlex ? "hours" : string.IsNullOrWhiteSpace(line.UnitName) ? "units" : line.UnitName.Trim() : line.UnitMeasure.Trim();
    /// <summary>
    /// Nulls are skipped, so [2, null, 3] sums to 5, while an all-null or empty input gives null
    /// rather than 0.
    /// </summary>
    private static decimal? SumNullable(IEnumerable<decimal?> values) => values.Where(value => value.HasValue).Select(value => value!.Value).ToArray() is { Length: > 0 } present ? present.Sum() : null;
}
