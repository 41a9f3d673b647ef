using System.Text.Json.Serialization;
using Talredex.Work.Performance;
using Talredex.Work.Sessions;
using Talredex.Work.Time;

namespace Talredex.Work.Activity;

/// <summary>
/// One participant's combined WorkSession time and performance.
/// Payroll and recognition may deliberately use different workers when the
/// active personal-worker merge policy says they should see different work
/// history; both use this same contribution shape.
/// </summary>
public record WorkSessionWorker
{
    /// <summary>
    /// Defaults to a fresh instance, so readers can dereference it without a null check even when
    /// the payload omits it.
    /// </summary>
    public WorkParticipantIdentity Participant { get; init; } = new();

    /// <summary>
    /// Canonical employee identity. <see cref="WorkerId"/> is retained as a
    /// compatibility alias for established WorkSession/performance callers.
    /// </summary>
    public int EmployeeId { get; init; }

    /// <summary>Deprecated alias for <see cref="EmployeeId"/>.</summary>
    public long? WorkerId { get; init; }
    /// <summary>
    /// Null when no home employee applies; kept apart from EmployeeId, which is the canonical
    /// identity for this row.
    /// </summary>
    public int? HomeEmployeeId { get; init; }
    public string Name { get; init; } = "";
    /// <summary>
    /// Starts as EmployerDisplay.Unknown rather than null, so display code always has an employer
    /// value.
    /// </summary>
    public EmployerDisplay Employer { get; init; } = EmployerDisplay.Unknown;

    /// <summary>
    /// How many hours of farm work this worker has already logged
    /// before this timesheet (across all prior sessions). Null if
    /// the caller didn't fetch it — the UI then hides the tedium-
    /// normalized columns rather than surfacing an absolute number.
    /// </summary>
    public int? ExperienceHours { get; init; }

    /// <summary>
    /// Canonical payroll time for the complete session.
    /// </summary>
    public WorkTimeContribution WorkTime { get; init; } = new();

    /// <summary>
    /// Canonical performance/piecework for the complete session. Keep timesheet
    /// duration separate so tedium can combine both fairly.
    /// </summary>
    public WorkPerformanceContribution Performance { get; init; } = new();

    /// <summary>
    /// What must be corrected before the payroll/performance story is
    /// trustworthy. This sits beside Time and Performance instead of being
    /// inferred separately by each screen.
    /// </summary>
    public WorkParticipantDataCompleteness DataCompleteness { get; init; } = new();

    /// <summary>
    /// Current workflow presence from timesheet clock-on/off evidence and the
    /// get_Workers signed_in vote. This is intentionally separate from
    /// DataCompleteness: a worker can be actively signed in while also needing
    /// a timesheet endpoint or pay-rule correction.
    /// </summary>
    public WorkParticipantActivityStatus ActivityStatus { get; init; } = new();

    /// <summary>
    /// Session-level time evidence after field caps, held beside WorkTime rather than replacing it;
    /// the two are separate properties and are not kept in sync here.
    /// </summary>
    public WorkSessionTime Time { get; init; } = new();
    /// <summary>
    /// Piecework for this session, carried next to Performance as its own property; a new instance
    /// by default, so it is never null on construction.
    /// </summary>
    public WorkSessionPiecework Piecework { get; init; } = new();

    /// <summary>
    /// Typed metric rows plus foreign-code escape rows. Rows that share a canonical
    /// <see cref="WorkMetric.Code"/> are alternate readings: choose one rather than
    /// adding them, even when their units differ.
    /// </summary>
    public WorkMetric[] Metrics { get; init; } = Array.Empty<WorkMetric>();
}
