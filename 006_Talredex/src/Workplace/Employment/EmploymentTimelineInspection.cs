namespace Talredex.Workplace.Employment;

// What the employer needs to construct the DESIRED transition list for a repair — it has
// the employment facts (employee, contractor, employer, start date) and its own pay
// history for issue dates. The platform only diagnoses and applies; it never invents pay
// amounts or issue dates.
//
// `RepairProposals` is each issue that is safe to repair AUTOMATICALLY, with its kind and
// the employment facts the employer will need — already derived from the hosted timeline
// and resolved to an employer, so a client never has to guess which employer to ask for.
// Issues that are NOT safe to auto-repair appear only in `Issues`, each with an actionable
// `Advisory`; those cases require a real decision (declared contractor/employer vs the
// hosted one) and are never repaired from a guess. `Issues` remains inspection DATA — what
// is true of the timeline — not what a client should do about it.
public sealed record EmploymentTimelineInspection(
    int EmployeeId,
    EmploymentTimelineState State,
    IReadOnlyList<EmploymentTimelineIssue> Issues)
{
    /// <summary>
    /// Defaults to an empty list, so an inspection built without proposals reports nothing to
    /// auto-repair rather than null. Any issue not listed here still needs its advisory and a real
    /// decision about the contractor or employer; an empty list does not mean the timeline is
    /// clean, because Issues may still hold entries.
    /// </summary>
    public IReadOnlyList<EmploymentTimelineRepairProposal> RepairProposals { get; init; } =
        Array.Empty<EmploymentTimelineRepairProposal>();
}

// One issue's repair proposal: everything a client needs to drive the repair to an employer,
// already resolved server-side (`ContractorId` from the start event the platform found,
// `EmployerId` from that contractor's hosted link). Only issues the platform can apply
// deterministically are represented here; everything else has an advisory in the inspection.
public sealed record EmploymentTimelineRepairProposal(
    EmploymentTimelineRepairKind Kind,
    int EmployeeId,
    int ContractorId,
    int? EmployerId,
    DateTime EmploymentStartDate,
    string Summary,
    DateTime? TargetDate = null);
