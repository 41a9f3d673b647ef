/*
 * Immutable record giving one reconciliation outcome kind and cost type its live and committed
 * item counts and amounts.
 */
namespace Yummy.Payroll.LabourCosts;

public sealed record LabourCostReconciliationBucket(
    LabourCostReconciliationBucketKind Outcome,
    int CostTypeId,
    string CostTypeName,
    int LiveItemCount,
    decimal LiveAmount,
    int CommittedItemCount,
    decimal CommittedAmount
);
