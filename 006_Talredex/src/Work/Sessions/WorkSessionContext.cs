using Talredex.Work.Time;
using System.Text.Json.Serialization;

namespace Talredex.Work.Sessions;

/// <summary>
/// Read-side assessment of the evidence needed to summarize a session.
/// This is not an ownership or payroll-approval state.
/// </summary>
public record WorkSessionDataCompleteness
{
    public WorkSessionDataCompletenessState State { get; init; }
        = WorkSessionDataCompletenessState.Unknown;

    public DateTimeOffset? DeterminedAt { get; init; }

    /// <summary>
    /// Stable non-sensitive reason, never a raw parser, storage, or transport error.
    /// Detailed diagnostics belong in redacted logs or correlation IDs.
    /// </summary>
    public string? ReasonCode { get; init; }

    public int? AssessedParticipantCount { get; init; }
    public int? ResolvedParticipantCount { get; init; }
    public int? UnresolvedParticipantCount { get; init; }

    /// <summary>
    /// Derived from State and not serialized, so a payload cannot carry a flag that disagrees with
    /// State.
    /// </summary>
    [JsonIgnore]
    public bool IsComplete => State == WorkSessionDataCompletenessState.Complete;

    [JsonIgnore]
    public bool NeedsAttention => State == WorkSessionDataCompletenessState.NeedsAttention;

    /// <summary>
    /// Order of checks matters: absent evidence, then invalid counts, then zero participants, then
    /// an underway session, then the resolved split. Unresolved participants outrank an underway
    /// lifecycle, so a running session with gaps reports NeedsAttention rather than InProgress.
    /// </summary>
    public static WorkSessionDataCompleteness FromParticipation(
        WorkSessionParticipationEvidence? participation,
        DateTimeOffset? determinedAt = null,
        WorkSessionLifecycleState lifecycleState = WorkSessionLifecycleState.Unknown)
    {
        // A null participation means nothing was assessed, so all counts stay null rather than
        // zero.
        if (participation is null)
        {
            return new WorkSessionDataCompleteness
            {
                State = WorkSessionDataCompletenessState.Unknown,
                DeterminedAt = determinedAt,
                ReasonCode = "participant-completeness-not-assessed"
            };
        }

        // Only the three component counts are checked; ParticipantCount and
        // ResolvedParticipantCount are read from the evidence as given.
        if (participation.OngoingParticipantCount < 0
            || participation.FinishedParticipantCount < 0
            || participation.UnresolvedParticipantCount < 0)
        {
            throw new ArgumentOutOfRangeException(
                nameof(participation),
                "Participant counts cannot be negative."
            );
        }

        // Zero participants reports Unknown rather than Complete, so an empty session never reads
        // as fully resolved. Counts are set to 0 here to tell this case apart from the unassessed
        // one.
        if (participation.ParticipantCount == 0)
        {
            return new WorkSessionDataCompleteness
            {
                State = WorkSessionDataCompletenessState.Unknown,
                DeterminedAt = determinedAt,
                ReasonCode = "no-participant-evidence",
                AssessedParticipantCount = 0,
                ResolvedParticipantCount = 0,
                UnresolvedParticipantCount = 0
            };
        }

        // An underway session with every participant resolved is still InProgress, because more
        // participants or time may follow.
        if (lifecycleState == WorkSessionLifecycleState.Underway
            && !participation.HasUnresolvedParticipants)
        {
            return new WorkSessionDataCompleteness
            {
                State = WorkSessionDataCompletenessState.InProgress,
                DeterminedAt = determinedAt,
                ReasonCode = "session-in-progress",
                AssessedParticipantCount = participation.ParticipantCount,
                ResolvedParticipantCount = participation.ResolvedParticipantCount,
                UnresolvedParticipantCount = participation.UnresolvedParticipantCount
            };
        }

        // Reached for any lifecycle other than Underway, including Unknown; for example 5
        // participants with 1 unresolved gives NeedsAttention with counts 5, 4 and 1, assuming
        // those are the values the evidence reports.
        return new WorkSessionDataCompleteness
        {
            State = participation.HasUnresolvedParticipants
                ? WorkSessionDataCompletenessState.NeedsAttention
                : WorkSessionDataCompletenessState.Complete,
            DeterminedAt = determinedAt,
            ReasonCode = participation.HasUnresolvedParticipants
                ? "unresolved-participants"
                : "all-participants-resolved",
            AssessedParticipantCount = participation.ParticipantCount,
            ResolvedParticipantCount = participation.ResolvedParticipantCount,
            UnresolvedParticipantCount = participation.UnresolvedParticipantCount
        };
    }
}

/// <summary>
/// Provenance for a normalized lifecycle without converting it into payroll or approval.
/// </summary>
public record WorkSessionLifecycleEvidence
{
    public WorkSessionStatusBasis Basis { get; init; } = WorkSessionStatusBasis.None;
    /// <summary>
    /// Empty string is the default when no reason has been recorded.
    /// </summary>
    public string ReasonCode { get; init; } = "";
    public DateTimeOffset? LastEvidenceAt { get; init; }
}

/// <summary>
/// One self-describing row from one owner at one read-model version.
/// Callers must preserve OwnerTarget and combine sessions by ID instead of
/// assuming a SessionId is globally unique. Omitted scalars are unknown.
/// </summary>
public record WorkSessionContext
{
    /// <summary>
    /// Identity carries the owner, so rows from different owners with the same SessionId stay
    /// distinct.
    /// </summary>
    public WorkSessionIdentity Identity { get; init; } = new();

    /// <summary>Unknown, not empty, when omitted.</summary>
    public string Title { get; init; } = "";

    public WorkSessionActivity Activity { get; init; } = new();
    public WorkSessionLocation Location { get; init; } = new();
    public WorkSessionDivision Division { get; init; } = new();

    /// <summary>Row-start time. Kept separate to preserve legacy API semantics.</summary>
    public DateTime? StartedAt { get; init; }

    /// <summary>
    /// FinishedAt stays null when no finish time is known.
    /// </summary>
    public DateTime? FinishedAt { get; init; }
    public WorkSessionTimingEvidence Timing { get; init; } = new();

    /// <summary>Version recorded with this owner row, not an implicit global version.</summary>
    public DateTimeOffset? UpdatedAt { get; init; }

    /// <summary>
    /// Prefer Lifecycle over IsActive for status in normalized reads.
    /// </summary>
    public WorkSessionLifecycle Lifecycle { get; init; } = new();
    public WorkSessionDataCompleteness DataCompleteness { get; init; } = new();

    /// <summary>
    /// Legacy row-local flag. Normalized reads should use Lifecycle rather than
    /// merging this per-owner boolean with canonical session status.
    /// </summary>
    public bool IsActive { get; init; }
}

/// <summary>
/// Deterministic, read-model-derived facts from one canonical session and its children.
/// Never store this as the source of truth for hours, approval, payment, or settlement.
/// </summary>
public record WorkSessionRollup
{
    /// <summary>
    /// Coverage and Quality carry their enum defaults when not set.
    /// </summary>
    public WorkSessionRollupCoverage Coverage { get; init; }
    public int ParticipantCount { get; init; }
    public WorkPaymentMode[] PaymentModes { get; init; } = Array.Empty<WorkPaymentMode>();
    public WorkSessionTimeRollup Time { get; init; } = new();
    /// <summary>
    /// Kept as its own flag so that an empty PayableOutputs array can be told apart from totals
    /// that were never computed.
    /// </summary>
    public bool HasPayableOutputTotals { get; init; }
    public WorkSessionOutputRollup[] PayableOutputs { get; init; }
        = Array.Empty<WorkSessionOutputRollup>();
    public WorkSessionRollupQuality Quality { get; init; }
}
