/*
 * Records hours evidence for one session, optionally broken into its time entries. A session needs
 * a decision only while it is unresolved and its policy hours differ.
 */
namespace Yummy.Payroll.LabourCosts;

public sealed record WorkerTimeHoursEvidence(
    int? TimesheetConsolidatedId,
    DateTime StartedAt,
    DateTime FinishedAt,
    decimal LunchHours,
    decimal ExactWorkedHours,
    decimal PayrollUnroundedWorkedHours,
    decimal PayrollRoundedWorkedHours,
    decimal Difference);

public sealed record WorkerSessionHoursEvidence(
    WorkerSessionHoursConsistencyDecision ConsistencyDecision,
    string? OperationalPolicyVersion,
    string? PayrollPolicyVersion,
    decimal? OperationalHours,
    decimal? PayrollEquivalentHours,
    decimal? Difference,
    bool HasOverlappingTimes,
    IReadOnlyList<WorkerTimeHoursEvidence>? Times)
{
    public bool RequiresDecision =>
        ConsistencyDecision == WorkerSessionHoursConsistencyDecision.Unresolved &&
        HasPolicyDifference;

    /// <summary>
    /// A null Difference counts as zero, so null gives false and 0.25 gives true.
    /// </summary>
    public bool HasPolicyDifference => Difference.GetValueOrDefault() != 0m;
}
