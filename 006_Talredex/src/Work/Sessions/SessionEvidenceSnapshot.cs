using System.Linq;

namespace Talredex.Work.Sessions;

/// <summary>Immutable source-shaped evidence for one session participant.</summary>
public record SessionParticipantEvidence
{
    /// <summary>Gets the identifier of the source participant.</summary>
    public string ParticipantId { get; init; } = "";

    /// <summary>Gets observed time segments for this source participant.</summary>
    public SessionTimeSegmentEvidence[] TimeSegments { get; init; } =
        System.Array.Empty<SessionTimeSegmentEvidence>();

    /// <summary>Gets observed point work events for this source participant.</summary>
    public SessionWorkEventEvidence[] WorkEvents { get; init; } =
        System.Array.Empty<SessionWorkEventEvidence>();
}

/// <summary>Observed evidence that a work person was present over time.</summary>
public record SessionTimeSegmentEvidence
{
    public System.DateTimeOffset StartedAt { get; init; }

    /// <summary>
    /// A null value means the segment is still open.
    /// </summary>
    public System.DateTimeOffset? FinishedAt { get; init; }
}

/// <summary>Observed evidence that a work event occurred at a point in time.</summary>
public record SessionWorkEventEvidence
{
    public System.DateTimeOffset OccurredAt { get; init; }
}

/// <summary>Domain-owned derived evidence summary for one work session.</summary>
public record SessionEvidenceSnapshot
{
    /// <summary>Count of participants represented in the evidence.</summary>
    public int ParticipantCount { get; init; }

    /// <summary>Count of observed time segments represented in the evidence.</summary>
    public int TimeSegmentCount { get; init; }

    /// <summary>Count of observed work events represented in the evidence.</summary>
    public int WorkEventCount { get; init; }

    /// <summary>Earliest observed time presence start, if any.</summary>
    public System.DateTimeOffset? FirstTimeStartAt { get; init; }

    /// <summary>Latest observed time presence finish, if any.</summary>
    public System.DateTimeOffset? LastTimeFinishAt { get; init; }

    /// <summary>Earliest observed work event presence, if any.</summary>
    public System.DateTimeOffset? FirstWorkEventAt { get; init; }

    /// <summary>Latest observed work event presence, if any.</summary>
    public System.DateTimeOffset? LastWorkEventAt { get; init; }

    /// <summary>Earliest observed presence across time and work evidence.</summary>
    public System.DateTimeOffset? FirstPresenceAt { get; init; }

    /// <summary>Latest observed presence across time and work evidence.</summary>
    public System.DateTimeOffset? LastRecordedEvidenceAt { get; init; }

    /// <summary>Domain participation counts derived from evidence.</summary>
    public WorkSessionParticipationEvidence Participation { get; init; } =
        new WorkSessionParticipationEvidence();
}

/// <summary>
/// Deterministically reduces participant-local evidence without mutating inputs or consulting clocks.
/// </summary>
public static class SessionEvidenceSnapshotReducer
{
    public static SessionEvidenceSnapshot Reduce(
        System.Collections.Generic.IEnumerable<SessionParticipantEvidence> participants)
    {
        System.ArgumentNullException.ThrowIfNull(participants);
        // The input is materialised once, so a lazy sequence is enumerated only a single time by
        // the checks and the grouping below.
        var sourceParticipants = participants.ToArray();
        // One blank or whitespace identifier rejects the whole input rather than being skipped.
        if (sourceParticipants.Any(a => string.IsNullOrWhiteSpace(a.ParticipantId)))
            throw new System.ArgumentException(
                "ParticipantId is required.",
                nameof(participants));

        // Entries sharing a ParticipantId are merged into one group before anything is counted, so
        // duplicates add their segments and events together rather than adding participants.
        // Matching is ordinal, so "A1" and "a1" stay separate. A null segment or event array
        // counts as empty.
        var groups = sourceParticipants
            .GroupBy(a => a.ParticipantId, System.StringComparer.Ordinal)
            .Select(group => (
                TimeSegments: group.SelectMany(a =>
                    a.TimeSegments ?? System.Array.Empty<SessionTimeSegmentEvidence>()).ToArray(),
                WorkEvents: group.SelectMany(a =>
                    a.WorkEvents ?? System.Array.Empty<SessionWorkEventEvidence>()).ToArray()))
            .ToArray();

        var timeSegments = groups.SelectMany(a => a.TimeSegments).ToArray();
        var workEvents = groups.SelectMany(a => a.WorkEvents).ToArray();
        // Values are cast to nullable so that all three sources can share the Minimum and Maximum
        // helpers and be concatenated.
        var starts = timeSegments.Select(a => (System.DateTimeOffset?)a.StartedAt).ToArray();
        var finishes = timeSegments
            .Where(a => a.FinishedAt.HasValue)
            .Select(a => a.FinishedAt)
            .ToArray();
        var eventTimes = workEvents.Select(a => (System.DateTimeOffset?)a.OccurredAt).ToArray();

        // Every participant with at least one segment lands in exactly one of ongoing or finished.
        // A single open segment makes it ongoing, even if its other segments are finished. A
        // participant with no segments is unresolved even when it has work events. The three
        // counts therefore always add up to ParticipantCount.
        var participation = new WorkSessionParticipationEvidence
        {
            OngoingParticipantCount = groups.Count(a => a.TimeSegments.Any(time => !time.FinishedAt.HasValue)),
            FinishedParticipantCount = groups.Count(a =>
                a.TimeSegments.Length > 0 && a.TimeSegments.All(time => time.FinishedAt.HasValue)),
            UnresolvedParticipantCount = groups.Count(a => a.TimeSegments.Length == 0)
        };

        return new SessionEvidenceSnapshot
        {
            ParticipantCount = groups.Length,
            TimeSegmentCount = timeSegments.Length,
            WorkEventCount = workEvents.Length,
            FirstTimeStartAt = Minimum(starts),
            LastTimeFinishAt = Maximum(finishes),
            FirstWorkEventAt = Minimum(eventTimes),
            LastWorkEventAt = Maximum(eventTimes),
            FirstPresenceAt = Minimum(starts.Concat(eventTimes)),
            LastRecordedEvidenceAt = Maximum(starts.Concat(finishes).Concat(eventTimes)),
            Participation = participation
        };
    }

    private static System.DateTimeOffset? Minimum(
        System.Collections.Generic.IEnumerable<System.DateTimeOffset?> values)
    {
        var observed = values.Where(a => a.HasValue).Select(a => a!.Value).ToArray();
        // The result is null when there are no values, rather than throwing as Min does on an
        // empty array. DateTimeOffset compares instants, so differing offsets still order
        // correctly.
        return observed.Length == 0 ? null : observed.Min();
    }

    private static System.DateTimeOffset? Maximum(
        System.Collections.Generic.IEnumerable<System.DateTimeOffset?> values)
    {
        var observed = values.Where(a => a.HasValue).Select(a => a!.Value).ToArray();
        return observed.Length == 0 ? null : observed.Max();
    }
}

/// <summary>
/// Pure boundary selection: explicit planned/materialised boundaries remain visible,
/// while unusable legacy/course-correction boundaries may fall back to evidence.
/// </summary>
public static class WorkSessionBoundarySelector
{
    public static System.DateTimeOffset? SelectStart(
        System.DateTimeOffset? materialisedStart,
        System.DateTimeOffset? firstCredibleEvidence,
        bool materialisedStartIsCredible = true)
    {
        // A start flagged as not credible is treated exactly like a missing one. The earlier of
        // the start and the evidence wins, and a tie keeps the materialised value. For example,
        // planned 09:00 and evidence 08:45 give 08:45.
        var usableStart = materialisedStartIsCredible ? materialisedStart : null;
        if (!usableStart.HasValue) return firstCredibleEvidence;
        if (!firstCredibleEvidence.HasValue || usableStart.Value <= firstCredibleEvidence.Value)
            return usableStart;
        return firstCredibleEvidence;
    }

    public static System.DateTimeOffset? SelectFinish(
        System.DateTimeOffset? materialisedFinish,
        System.DateTimeOffset? lastCredibleEvidence)
    {
        // This mirrors SelectStart but takes the later value and has no credibility flag. For
        // example, planned 17:00 and evidence 17:20 give 17:20, and a tie keeps the materialised
        // finish.
        if (!materialisedFinish.HasValue) return lastCredibleEvidence;
        if (!lastCredibleEvidence.HasValue || materialisedFinish.Value >= lastCredibleEvidence.Value)
            return materialisedFinish;
        return lastCredibleEvidence;
    }
}
