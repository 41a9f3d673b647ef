/*
 * Holds the lifecycle verdict for a work session: its state, how that state was decided, when it
 * was decided, supporting evidence and participant counts. The JsonIgnore flags are computed from
 * State and are not serialized.
 */
using System.Text.Json.Serialization;

namespace Talredex.Work.Sessions;

public record WorkSessionLifecycle
{
    public WorkSessionLifecycleState State { get; init; }
    public WorkSessionStatusBasis Basis { get; init; }
    public DateTimeOffset? DeterminedAt { get; init; }
    public DateTimeOffset? LastEvidenceAt { get; init; }
    public string ReasonCode { get; init; } = String.Empty;
    public WorkSessionLifecycleEvidence[] Evidence { get; init; } = Array.Empty<WorkSessionLifecycleEvidence>();
    public WorkSessionParticipationEvidence Participation { get; init; } = new();

    [JsonIgnore] public bool IsUnderway => State == WorkSessionLifecycleState.Underway;
    [JsonIgnore] public bool IsIndeterminate => State == WorkSessionLifecycleState.Indeterminate;

    /// <summary>
    /// Maps a boolean activity flag to a lifecycle: true becomes Underway and false becomes Closed.
    /// Both are marked source-determined with a fixed reason code, and they carry no timestamps or
    /// evidence.
    /// </summary>
    public static WorkSessionLifecycle FromLegacyIsActive(bool isActive) => new()
    {
        State = isActive ? WorkSessionLifecycleState.Underway : WorkSessionLifecycleState.Closed,
        Basis = WorkSessionStatusBasis.SourceDetermined,
        ReasonCode = "legacy-is-active"
    };
}
