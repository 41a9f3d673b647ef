/*
 * Holds per-session rollups: time totals with participant counts and an estimate flag, and
 * per-output quantities with an optional piecework value and a completeness flag.
 */
using Talredex.Work.Performance;

namespace Talredex.Work.Sessions;

public record WorkSessionTimeRollup
{
    public decimal HoursClocked { get; init; }

    public decimal HoursWorked { get; init; }

    public decimal LunchHours { get; init; }

    public int OpenParticipantCount { get; init; }

    public int QuestionableParticipantCount { get; init; }

    public bool IsEstimated { get; init; }
}

public record WorkSessionOutputRollup
{
    public WorkOutputKey Key { get; init; } = new();

    public string UnitName { get; init; } = "";

    public string MeasureName { get; init; } = "";

    /// <summary>
    /// These three members have setters, unlike the init-only ones above, so they can change after
    /// construction.
    /// </summary>
    public decimal Quantity { get; set; }

    public decimal? PieceworkValue { get; set; }

    public bool IsPieceworkValueComplete { get; set; }
}
