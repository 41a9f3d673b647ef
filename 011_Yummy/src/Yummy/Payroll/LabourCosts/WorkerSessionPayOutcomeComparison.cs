/*
 * Compares a performance-estimate pay outcome for one worker session with its payroll-ready
 * outcome. The comparer checks both stages and the shared identity, validates both outcomes, then
 * groups each side's base session pay lines by pay item type, unit name and unit measure. It
 * builds one comparison row per key found on either side, ordered by those three fields. The
 * resulting record keeps those rows, the payroll-ready award adjustments and payroll-only lines,
 * both hours evidence objects and the performance policy evaluation. Its totals, differences and
 * exactness flags are recomputed from these on every access.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Yummy.Payroll.LabourCosts;

public sealed record WorkerSessionPayOutcomeComparison(
    WorkerSessionPayIdentity Identity,
    string PerformanceCalculationVersion,
    string PayrollReadyCalculationVersion,
    IReadOnlyList<WorkerSessionPayLineComparison> BasePayLines,
    IReadOnlyList<WorkerSessionPayLine> AwardAdjustments,
    IReadOnlyList<WorkerSessionPayLine> PayrollOnlyLines,
    WorkerSessionHoursEvidence PerformanceHoursEvidence,
    WorkerSessionHoursEvidence PayrollReadyHoursEvidence,
    WorkerSessionPayablePolicyEvaluation PerformancePayablePolicyEvaluation)
{
    /// <summary>
    /// A row whose key exists only in the payroll-ready outcome has a null performance amount and
    /// adds zero here, and the reverse holds for the payroll-ready total.
    /// </summary>
    public decimal PerformanceBasePay => BasePayLines.Sum(a => a.PerformancePayableAmount ?? 0m);
    public decimal PayrollReadyBasePay => BasePayLines.Sum(a => a.PayrollReadyPayableAmount ?? 0m);
    public decimal AwardAdjustmentTotal => AwardAdjustments.Sum(a => a.PayableAmount);
    public decimal PayrollReadyEarnings => PayrollReadyBasePay + AwardAdjustmentTotal;
    public decimal BasePayDifference => PayrollReadyBasePay - PerformanceBasePay;
    /// <summary>
    /// Payroll-ready earnings include award adjustments, but the performance side is base pay only.
    /// With base pay of 100 on both sides and 12.50 of adjustments, this gives 12.50 while
    /// BasePayDifference gives 0.
    /// </summary>
    public decimal TotalEarningsDifference => PayrollReadyEarnings - PerformanceBasePay;
    public bool BasePayableIsExact => BasePayLines.All(a => a.PayableIsExact);
    public bool BasePayIsExact => BasePayLines.All(a => a.IsExact);

    /// <summary>
    /// Measure names from all rows, with duplicates removed and then sorted so the list order does
    /// not depend on row order.
    /// </summary>
    public IReadOnlyList<string> DifferingEvidence =>
        BasePayLines.SelectMany(a => a.DifferingMeasures)
            .Distinct()
            .OrderBy(a => a)
            .ToArray();

    public decimal? OperationalHours => PerformanceHoursEvidence?.OperationalHours;
    public decimal? PerformancePayrollEquivalentHours => PerformanceHoursEvidence?.PayrollEquivalentHours;
    public decimal? GeneratedHours => PayrollReadyHoursEvidence?.PayrollEquivalentHours;
    public decimal? OperationalToPayrollHoursDifference => PerformanceHoursEvidence?.Difference;
    /// <summary>
    /// Null when either hours figure is missing; otherwise generated hours minus performance
    /// payroll-equivalent hours.
    /// </summary>
    public decimal? GeneratedHoursDifference => PerformancePayrollEquivalentHours is null || GeneratedHours is null ? null : GeneratedHours.Value - PerformancePayrollEquivalentHours.Value;
    public bool PayrollHoursBasisMatchesGenerated =>
        PerformancePayrollEquivalentHours is not null &&
        GeneratedHours is not null &&
        PerformancePayrollEquivalentHours.Value == GeneratedHours.Value;
    /// <summary>
    /// Rounds both values to two decimals, with midpoints away from zero. For example, 7.995 and
    /// 8.004 both become 8.00 and match here, while the exact check above reports false.
    /// </summary>
    public bool PayrollHoursBasisMatchesGeneratedAtPayrollPrecision =>
        PerformancePayrollEquivalentHours is not null &&
        GeneratedHours is not null &&
        Math.Round(PerformancePayrollEquivalentHours.Value, 2, MidpointRounding.AwayFromZero) ==
        Math.Round(GeneratedHours.Value, 2, MidpointRounding.AwayFromZero);

    public decimal? PolicyBasePay => PerformancePayablePolicyEvaluation?.PolicyPayableAmount;
    /// <summary>
    /// Null without a policy payable amount; otherwise payroll-ready base pay minus that amount.
    /// </summary>
    public decimal? PolicyBasePayDifference => PolicyBasePay is null ? null : PayrollReadyBasePay - PolicyBasePay.Value;
    public bool PolicyBasePayIsExact => PolicyBasePay is not null && PolicyBasePay.Value == PayrollReadyBasePay;
}

public static class WorkerSessionPayOutcomeComparer
{
    public static WorkerSessionPayOutcomeComparison Compare(
        WorkerSessionPayOutcome performance,
        WorkerSessionPayOutcome payrollReady)
    {
        ArgumentNullException.ThrowIfNull(performance);
        ArgumentNullException.ThrowIfNull(payrollReady);
        // Argument order matters: the performance estimate must come first and the payroll-ready
        // outcome second.
        if (performance.Stage != WorkerSessionPayCalculationStage.PerformanceEstimate)
            throw new ArgumentException("The first outcome must be a performance estimate.", nameof(performance));
        if (payrollReady.Stage != WorkerSessionPayCalculationStage.PayrollReady)
            throw new ArgumentException("The second outcome must be payroll-ready.", nameof(payrollReady));
        if (performance.Identity != payrollReady.Identity)
            throw new InvalidOperationException("Performance and payroll-ready outcomes must have the same worker/session identity.");

        performance.Validate();
        payrollReady.Validate();

        var performanceGroups = GroupBaseLines(performance);
        var payrollGroups = GroupBaseLines(payrollReady);
        // The union gives a row even to a key that appears in only one outcome; the lookups below
        // then return null for the missing side.
        var keys = performanceGroups.Keys.Union(payrollGroups.Keys)
            .OrderBy(a => a.PayItemTypeId)
            .ThenBy(a => a.UnitName)
            .ThenBy(a => a.UnitMeasure)
            .ToArray();
        var rows = keys.Select(key => CreateRow(
                key,
                performanceGroups.GetValueOrDefault(key),
                payrollGroups.GetValueOrDefault(key)))
            .ToArray();

        return new(
            performance.Identity,
            performance.CalculationVersion,
            payrollReady.CalculationVersion,
            rows,
            payrollReady.Select(WorkerSessionPayLens.AwardAdjustments),
            payrollReady.Select(WorkerSessionPayLens.PayrollOnly),
            performance.HoursEvidence,
            payrollReady.HoursEvidence,
            performance.PayablePolicyEvaluation);
    }

    /// <summary>
    /// Null unit names and measures become empty strings, so lines with null and lines with "" fall
    /// into the same group and key.
    /// </summary>
    private static Dictionary<WorkerSessionPayLineComparisonKey, WorkerSessionPayLine[]> GroupBaseLines(WorkerSessionPayOutcome outcome)
        => outcome.Select(WorkerSessionPayLens.BaseSessionPay)
            .GroupBy(a => new WorkerSessionPayLineComparisonKey(a.PayItemTypeId, a.UnitName ?? "", a.UnitMeasure ?? ""))
            .ToDictionary(a => a.Key, a => a.ToArray());

    /// <summary>
    /// When one side is absent, its count is 0 and its sums and rate are null, so the row shows
    /// that the key is one-sided rather than showing zero pay.
    /// </summary>
    private static WorkerSessionPayLineComparison CreateRow(
        WorkerSessionPayLineComparisonKey key,
        WorkerSessionPayLine[]? performance,
        WorkerSessionPayLine[]? payrollReady)
        => new(
            key,
            performance?.Length ?? 0,
            payrollReady?.Length ?? 0,
            SumNullable(performance, a => a.Quantity),
            SumNullable(payrollReady, a => a.Quantity),
            SingleValue(performance, a => a.Rate),
            SingleValue(payrollReady, a => a.Rate),
            Sum(performance, a => a.CalculatedAmount),
            Sum(payrollReady, a => a.CalculatedAmount),
            Sum(performance, a => a.PayableAmount),
            Sum(payrollReady, a => a.PayableAmount),
            SumNullable(performance, a => a.Hours),
            SumNullable(payrollReady, a => a.Hours));

    /// <summary>
    /// Null only when the side is absent. Arrays built by the grouping above always hold at least
    /// one line.
    /// </summary>
    private static decimal? Sum(WorkerSessionPayLine[]? lines, Func<WorkerSessionPayLine, decimal> selector)
        => lines is null ? null : lines.Sum(selector);

    /// <summary>
    /// Null if the side is absent or if any line lacks the value. For example, quantities 2 and
    /// null give null, not 2, so a partial total is never reported.
    /// </summary>
    private static decimal? SumNullable(WorkerSessionPayLine[]? lines, Func<WorkerSessionPayLine, decimal?> selector)
        => lines is not null && !lines.Any(a => selector(a) is null)
            ? lines.Sum(a => selector(a)!.Value)
            : null;

    /// <summary>
    /// Returns a value only when every line agrees. Rates 10 and 10 give 10, while rates 10 and 12
    /// give null, because no single rate describes the group.
    /// </summary>
    private static decimal? SingleValue(WorkerSessionPayLine[]? lines, Func<WorkerSessionPayLine, decimal?> selector)
    {
        if (lines is null || lines.Length == 0) return null;
        var values = lines.Select(selector).Distinct().ToArray();
        return values.Length == 1 ? values[0] : null;
    }
}
