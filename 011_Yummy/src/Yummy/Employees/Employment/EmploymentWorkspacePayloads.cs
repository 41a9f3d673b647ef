/*
 * Immutable records that bundle one employee's employment timeline (periods, pay transitions,
 * evidence and findings) into a single detail payload, with an optional repair proposal and its
 * review reason.
 */
using Talredex.Workplace.Employment;
using Yummy.Employees;

namespace Yummy.Employees.Employment;

/// <summary>
/// Each date pair is nullable, so a count of zero can sit beside null first and last dates.
/// </summary>
public sealed record EmploymentWorkspaceEvidence(
    int? EmployerId,
    int? ContractorId,
    DateTime? FirstWorkDate,
    DateTime? LastWorkDate,
    int WorkDayCount,
    DateTime? FirstUncoveredWorkDate,
    DateTime? LastUncoveredWorkDate,
    int UncoveredWorkDayCount,
    DateTime? FirstPayPeriod,
    DateTime? LastPayPeriod,
    int PayslipCount);

/// <summary>
/// Unless set, a finding carries no action, no action label and needs no confirmation.
/// </summary>
public sealed record EmploymentWorkspaceFinding(
    string Code,
    string Severity,
    string Message,
    DateTime? Date,
    EmploymentAttentionAction Action = EmploymentAttentionAction.None,
    string? ActionLabel = null,
    bool RequiresConfirmation = false);

/// <summary>
/// The status message, repair proposal and review reason default to null when omitted.
/// </summary>
public sealed record EmploymentWorkspaceDetailPayload(
    string OrganisationCode,
    EmploymentWorkspaceEmployee Employee,
    IReadOnlyList<EmploymentWorkspacePeriod> Periods,
    IReadOnlyList<EmploymentWorkspacePayTransition> PayTransitions,
    IReadOnlyList<EmploymentWorkspaceEvidence> Evidence,
    IReadOnlyList<EmploymentWorkspaceFinding> Findings,
    string? StatusMessage = null,
    EmploymentTimelineRepairProposal? RepairProposal = null,
    string? RepairReviewReason = null);
