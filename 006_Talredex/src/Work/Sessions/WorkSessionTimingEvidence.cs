/*
 * Collects timing evidence for a work session. It holds the effective start and finish, the
 * declared times, averaged worker times with their evidence counts, median worker lunch hours,
 * session defaults and the span of operational evidence.
 */
namespace Talredex.Work.Sessions;

public record WorkSessionTimingEvidence
{
    /// <summary>
    /// Each effective time has its own basis field, so the start and the finish can rest on
    /// different kinds of evidence.
    /// </summary>
    public DateTimeOffset? EffectiveStartedAt { get; init; }
    public WorkSessionTimeBasis EffectiveStartBasis { get; init; }
    public DateTimeOffset? EffectiveFinishedAt { get; init; }
    public WorkSessionTimeBasis EffectiveFinishBasis { get; init; }
    public DateTimeOffset? DeclaredStartedAt { get; init; }
    public DateTimeOffset? DeclaredFinishedAt { get; init; }
    public DateTimeOffset? AverageWorkerStartedAt { get; init; }
    public DateTimeOffset? AverageWorkerFinishedAt { get; init; }
    public int WorkerStartEvidenceCount { get; init; }
    public int WorkerFinishEvidenceCount { get; init; }
    public decimal? MedianWorkerLunchHours { get; init; }
    public int WorkerLunchEvidenceCount { get; init; }
    public DateTimeOffset? SessionDefaultStartedAt { get; init; }
    public DateTimeOffset? SessionDefaultFinishedAt { get; init; }
    public DateTimeOffset? FirstOperationalEvidenceAt { get; init; }
    public DateTimeOffset? LastOperationalEvidenceAt { get; init; }
}
