/*
 * An immutable value holding integer tallies and decimal pay totals, with two boolean verdicts
 * computed on every read from a few of the tallies.
 */
namespace Yummy.Payroll.LabourCosts;

public sealed record WorkerSessionPayDiagnosticSummary(
    int IdentityCount,
    int ExactCount,
    int BaseExactWithAdjustmentsCount,
    int PayableExactWithEvidenceDifferencesCount,
    int DifferentCount,
    int MissingPerformanceCount,
    int MissingPayrollReadyCount,
    int AmbiguousIdentityCount,
    int PerformanceHourlyOutcomeCount,
    int PerformancePieceRateOutcomeCount,
    int PerformanceMinimumFloorOutcomeCount,
    int PayrollReadyHourlyOutcomeCount,
    int PayrollReadyPieceRateOutcomeCount,
    int PayrollReadyMinimumFloorOutcomeCount,
    int HoursPolicyDifferenceCount,
    int PayrollHoursExactMatchCount,
    int PayrollHoursAllocationRoundingCount,
    int PayrollHoursBasisDifferenceCount,
    int OverlappingTimesCount,
    int PolicyEvaluatedCount,
    int PolicyReviewRequiredCount,
    int PolicyBaseExactCount,
    int PolicyBaseDifferentCount,
    decimal PerformanceBasePay,
    decimal PayrollReadyBasePay,
    decimal PolicyBasePay,
    decimal AwardAdjustmentTotal,
    decimal PayrollReadyEarnings,
    decimal BasePayDifference,
    decimal PolicyBasePayDifference,
    decimal TotalEarningsDifference)
{
    /// <summary>
    /// True only when the different, missing-performance, missing-payroll-ready and ambiguous
    /// counts are all zero; the other counts and every decimal difference are ignored, so a nonzero
    /// BasePayDifference alone leaves it true.
    /// </summary>
    public bool PayableBaseIsExact =>
        DifferentCount == 0 &&
        MissingPerformanceCount == 0 &&
        MissingPayrollReadyCount == 0 &&
        AmbiguousIdentityCount == 0;

    /// <summary>
    /// Stricter than PayableBaseIsExact: with only PayableExactWithEvidenceDifferencesCount = 3,
    /// the payable base is exact but this is false.
    /// </summary>
    public bool FullEvidenceIsExact =>
        PayableBaseIsExact && PayableExactWithEvidenceDifferencesCount == 0;
}
