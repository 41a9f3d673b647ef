namespace Yummy.Work.Reporting;

/// <summary>
/// Non-sensitive organisation/session identity shared by both legacy and FactSet row sources.
/// </summary>
public sealed record RecordedWorkSessionReference(
    string OrgCode,
    int SessionId,
    DateOnly Date,
    long CrewMemberId,
    long CrewEventId);

/// <summary>
/// Normalized participant identity. Name is intentionally absent from this equality key.
/// </summary>
public sealed record RecordedWorkSessionParticipantKey(
    long? WorkerId,
    string OrgWorkerId,
    long SourceRowOrder);

/// <summary>
/// Source-native fields required by the current Session-Query participant DTO.
/// These are candidates, not yet a Canonical Event, precedence, duration, or payout decision.
/// </summary>
public sealed record RecordedWorkSessionParticipantEvidence(
    RecordedWorkSessionParticipantKey Key,
    string WorkerName,
    DateOnly Date,
    bool InProgress,
    bool IsCrewer,
    string CrewStatus = "",
    string TimeInAtLabour = "",
    string? TimeOutAtLabour = null,
    string TimeInAtSite = "",
    string? TimeOutAtSite = null,
    string SessionStatus = "");

/// <summary>
/// Source-native recorded labour-unit fingerprint.
/// No Canonical Event ID is stored; every retained field must be compared before any cutover.
/// </summary>
public sealed record RecordedWorkSessionUnitEvidence(
    string SourceUnitKey,
    RecordedWorkSessionParticipantKey Participant,
    string StartSourceValue,
    string EndSourceValue,
    TimeSpan BreakBeforeUnit,
    TimeSpan BreakAfterPreviousUnit,
    TimeSpan BreakGapTotal,
    TimeSpan EffectiveDuration,
    string PayScale);

