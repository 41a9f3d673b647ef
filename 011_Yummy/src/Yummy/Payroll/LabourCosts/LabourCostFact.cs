/*
 * Defines the labour cost vocabulary as enums. They cover date basis, compatibility differences,
 * pay line kind and layer, policy and hours-consistency statuses, reconciliation buckets,
 * difference kinds, lenses, calculation stages and diagnostic statuses. Every enum here starts at
 * 1, so a default 0 matches no named member.
 */
namespace Yummy.Payroll.LabourCosts;

public enum LabourCostDateBasis
{
    WorkDate = 1,
    WorkDateOrPayPeriodEndFallback = 2
}

/// <summary>
/// Marks a fact that was classified differently under the two staging semantics.
/// </summary>
public enum LabourCostCompatibilityDifferenceKind
{
    MissingLegacyDimension = 1,

    MissingCandidateDimension = 2,

    DimensionalAmount = 3,

    DimensionalHours = 4,

    PayrollMeasure = 5
}

public enum WorkerSessionPayKind
{
    Hourly = 1,
    PieceRateUnit = 2,
    MinimumFloor = 3,
    Shift = 4,
    Overtime = 5,
    ToilOrFlex = 6,
    OtherEarning = 7,
    Tax = 8,
    Super = 9,
    Deduction = 10,
    OtherPayroll = 11
}

public enum WorkerSessionPayLayer
{
    BaseSessionPay = 1,
    AwardAdjustment = 2,
    PayrollOnly = 3
}

public enum WorkerSessionPayablePolicyStatus
{
    Evaluated = 1,
    ReviewOverlappingTimes = 2,
    MissingPayrollEquivalentHours = 3
}

public enum WorkerSessionHoursConsistencyDecision
{
    Unresolved = 1,
    Resolved = 2
}

public enum LabourCostReconciliationBucketKind
{
    ExactMatch = 1,
    CommittedWithoutWorkLineage = 2,
    CommittedWithoutMatchingEstimate = 3,
    EstimateWithoutCommittedPayroll = 4,
    AmbiguousMatch = 5
}

public enum WorkerSessionPayLens
{
    BaseSessionPay = 1,
    AwardAdjustments = 2,
    PayrollReadyEarnings = 3,
    PayrollOnly = 4,
    AllLines = 5,
    /// <summary>
    /// This and the next member are aliases of AllLines and share the value 5. A switch cannot give
    /// them separate cases.
    /// </summary>
    LabourCostLines = AllLines,
    Line = AllLines
}

public enum LabourCostDifferenceKind
{
    /// <summary>
    /// These values run one below the same names in LabourCostReconciliationBucketKind, where
    /// ExactMatch takes 1. For example, CommittedWithoutWorkLineage is 2 there and 1 here, so
    /// casting between the two enums by number changes the kind.
    /// </summary>
    CommittedWithoutWorkLineage = 1,
    CommittedWithoutMatchingEstimate = 2,
    EstimateWithoutCommittedPayroll = 3,
    AmbiguousMatch = 4
}

public enum WorkerSessionPayCalculationStage
{
    PerformanceEstimate = 1,
    PayrollReady = 2,
    CommittedPayroll = 3,
    /// <summary>
    /// An alias of CommittedPayroll, so a stored 3 reads as either name.
    /// </summary>
    Payslip = CommittedPayroll
}

public enum WorkerSessionPayDiagnosticStatus
{
    Exact = 1,
    BaseExactWithAdjustments = 2,
    PayableExactWithEvidenceDifferences = 3,
    Different = 4,
    MissingPerformance = 5,
    MissingPayrollReady = 6,
    AmbiguousIdentity = 7
}
