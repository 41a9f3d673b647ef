/*
 * Records describing worked time: each segment carries its own start and finish boundaries, hour
 * figures, payment mode, state, quality and issues, and a contribution groups an array of segments
 * with its own span, hour figures, payment modes and an overlap flag.
 */
using System;

namespace Talredex.Work.Time;

public record WorkTimeSegment
{
    /// <summary>
    /// Source, Start and Finish default to new instances, so a segment built without them still has
    /// non-null members.
    /// </summary>
    public WorkTimeSegmentSource Source { get; init; } = new();

    public WorkTimeBoundary Start { get; init; } = new();

    public WorkTimeBoundary Finish { get; init; } = new();

    public decimal HoursClocked { get; init; }
    public decimal HoursWorked { get; init; }
    public decimal LunchHours { get; init; }

    public WorkPaymentMode PaymentMode { get; init; }

    public WorkTimeState State { get; init; }

    public WorkTimeQuality Quality { get; init; }

    public string DivisionCode { get; init; } = "";

    public string? LocationId { get; init; }

    public string? ActivityId { get; init; }

    public WorkTimeIssue[] Issues { get; init; } = [];
}

public record WorkTimeContribution
{
    /// <summary>
    /// Segments defaults to an empty array rather than null.
    /// </summary>
    public WorkTimeSegment[] Segments { get; init; } = [];

    public DateTime? StartedAt { get; init; }
    public DateTime? FinishedAt { get; init; }

    public decimal HoursClocked { get; init; }
    public decimal HoursWorked { get; init; }
    public decimal LunchHours { get; init; }

    public WorkPaymentMode[] PaymentModes { get; init; } = [];

    public WorkTimeState State { get; init; }

    public WorkTimeQuality Quality { get; init; }

    public bool HasOverlaps { get; init; }
}

public record WorkTimeIssue
{
    public string Code { get; init; } = "";
    public string Message { get; init; } = "";
}
