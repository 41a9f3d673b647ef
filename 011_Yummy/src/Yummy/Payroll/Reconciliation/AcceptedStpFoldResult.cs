/*
 * Holds the outcome of folding accepted STP transmissions: positions by key, effective
 * transmission GUIDs, completeness and warnings.
 */
namespace Yummy.Payroll.Reconciliation;

public sealed record AcceptedStpFoldResult(
    IReadOnlyDictionary<EmployeeStpPositionKey, AcceptedStpYtdPosition> Positions,
    IReadOnlyList<Guid> EffectiveTransmissionGuids,
    ReconciliationCompleteness Completeness,
    IReadOnlyList<ReconciliationWarning> Warnings);
