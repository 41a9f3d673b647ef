/*
 * Holds matched pay-line totals for one worker session from two sources, a performance side and a
 * payroll-ready side, and derives whether they agree. Each measure is compared pairwise with
 * lifted nullable equality, so two nulls count as equal while a null against a value differs.
 */
using System.Collections.Generic;

namespace Yummy.Payroll.LabourCosts;

public sealed record WorkerSessionPayLineComparison(
    WorkerSessionPayLineComparisonKey Key,
    int PerformanceLineCount,
    int PayrollReadyLineCount,
    decimal? PerformanceQuantity,
    decimal? PayrollReadyQuantity,
    decimal? PerformanceRate,
    decimal? PayrollReadyRate,
    decimal? PerformanceCalculatedAmount,
    decimal? PayrollReadyCalculatedAmount,
    decimal? PerformancePayableAmount,
    decimal? PayrollReadyPayableAmount,
    decimal? PerformanceHours,
    decimal? PayrollReadyHours)
{
    /// <summary>
    /// Payroll-ready minus performance, so 95 against 100 gives -5; null when either side has no
    /// amount.
    /// </summary>
    public decimal? PayableDifference =>
        PerformancePayableAmount is not null && PayrollReadyPayableAmount is not null
            ? PayrollReadyPayableAmount.Value - PerformancePayableAmount.Value
            : null;

    /// <summary>
    /// Unlike IsExact, this checks only line counts and payable amount, and two zero-line sides
    /// never count as exact.
    /// </summary>
    public bool PayableIsExact =>
        PerformanceLineCount == PayrollReadyLineCount &&
        PerformanceLineCount > 0 &&
        PerformancePayableAmount == PayrollReadyPayableAmount;

    public IReadOnlyList<string> DifferingMeasures
    {
        get
        {
            // Labels follow a fixed order and mirror the IsExact checks, so the list is empty
            // exactly when IsExact is true.
            var measures = new List<string>();
            if (PerformanceLineCount != PayrollReadyLineCount) measures.Add("line count");
            if (PerformanceQuantity != PayrollReadyQuantity) measures.Add("quantity");
            if (PerformanceRate != PayrollReadyRate) measures.Add("rate");
            if (PerformanceCalculatedAmount != PayrollReadyCalculatedAmount)
                measures.Add("calculated amount");
            if (PerformancePayableAmount != PayrollReadyPayableAmount)
                measures.Add("payable amount");
            if (PerformanceHours != PayrollReadyHours) measures.Add("hours");
            return measures;
        }
    }

    public bool IsExact =>
        PerformanceLineCount == PayrollReadyLineCount &&
        PerformanceQuantity == PayrollReadyQuantity &&
        PerformanceRate == PayrollReadyRate &&
        PerformanceCalculatedAmount == PayrollReadyCalculatedAmount &&
        PerformancePayableAmount == PayrollReadyPayableAmount &&
        PerformanceHours == PayrollReadyHours;
}
