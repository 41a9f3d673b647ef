/*
 * Holds one worker's session start and finish times, clock-on and clock-off flags, clocked, worked
 * and lunch hours, and hourly pay settings as init-only values.
 */
using Talredex.Work.Time;

namespace Talredex.Work.Activity;

/// <summary>Work evidence for one session/worker after field caps.</summary>
public record WorkSessionTime
{
    public DateTime? StartedAt { get; init; }
    public DateTime? FinishedAt { get; init; }
    public bool ClockedOn { get; init; }
    public bool ClockedOff { get; init; }
    public decimal HoursClocked { get; init; }
    public decimal HoursWorked { get; init; }
    public decimal LunchHours { get; init; }
    public bool IsPaidHourly { get; init; }
    /// <summary>
    /// Nullable, so an absent rate stays distinct from zero.
    /// </summary>
    public decimal? HourlyRate { get; init; }
}
