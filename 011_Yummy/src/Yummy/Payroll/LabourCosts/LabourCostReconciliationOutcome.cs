/*
 * Immutable summary of a labour cost reconciliation, holding counts and decimal amounts for each
 * match category: exact matches, committed items lacking work lineage or a matching estimate,
 * estimates lacking committed payroll, and ambiguous live and committed groups, plus a flag for
 * readiness for automatic selection.
 */
namespace Yummy.Payroll.LabourCosts;

public sealed record LabourCostReconciliationOutcome(
    int ExactMatchCount,
    int ExactMatchChangedAmountCount,
    decimal ExactMatchedLiveAmount,
    decimal ExactMatchedCommittedAmount,
    decimal ExactMatchedAmountDelta,
    int CommittedWithoutWorkLineageCount,
    decimal CommittedWithoutWorkLineageAmount,
    int CommittedWithoutMatchingEstimateCount,
    decimal CommittedWithoutMatchingEstimateAmount,
    int EstimateWithoutCommittedPayrollCount,
    decimal EstimateWithoutCommittedPayrollAmount,
    int AmbiguousLiveCount,
    decimal AmbiguousLiveAmount,
    int AmbiguousCommittedCount,
    decimal AmbiguousCommittedAmount,
    int AmbiguousGroupCount,
    int AggregateEquivalentAmbiguousGroupCount,
    int DivergentAmbiguousGroupCount,
    bool ReadyForAutomaticSelection
);
