/*
 * Counts a session's participants by outcome. Only the three counts are serialized; the totals and
 * flags are recomputed from them.
 */
using System.Text.Json.Serialization;

namespace Talredex.Work.Sessions;

public record WorkSessionParticipationEvidence
{
    public int OngoingParticipantCount { get; init; }
    public int FinishedParticipantCount { get; init; }
    public int UnresolvedParticipantCount { get; init; }
    [JsonIgnore] public int ResolvedParticipantCount => OngoingParticipantCount + FinishedParticipantCount;
    [JsonIgnore] public int ParticipantCount => ResolvedParticipantCount + UnresolvedParticipantCount;
    /// <summary>
    /// True only when at least one participant is ongoing and at least one is finished; unresolved
    /// participants do not affect it.
    /// </summary>
    [JsonIgnore] public bool IsMixed => OngoingParticipantCount > 0 && FinishedParticipantCount > 0;
    [JsonIgnore] public bool HasUnresolvedParticipants => UnresolvedParticipantCount > 0;
}
