namespace Talredex.Work.Time;

public enum WorkPaymentMode
{
    Unknown = 0,
    Hourly = 1,
    Piecework = 2
}

public enum WorkTimeBoundaryProvenance
{
    Unknown = 0,
    ClockEvent = 1,
    Recorded = 2,
    Estimated = 3
}

public enum WorkTimeQuality
{
    Unknown = 0,
    Reliable = 1,
    Estimated = 2,
    Questionable = 3,
    // Names callers use for the values above, and values they need beside them.
    Normal = Reliable,
    Recorded = Reliable
}

public enum WorkTimeState
{
    Missing = 0,
    Complete = 1,
    Open = 2,
    Invalid = 3,
    // Names callers use for the values above, and values they need beside them.
    Unknown = Missing,
    InvalidStart = Invalid,
    Questionable = Invalid
}

public static class WorkTimeIssueCodes
{
    /// <summary>
    /// Issue codes are kebab-case strings matched exactly.
    /// </summary>
    public const string MissingStartBoundary = "missing-start-boundary";
    public const string NonPositiveDuration = "non-positive-duration";
    public const string LunchExceedsDuration = "lunch-exceeds-duration";
    public const string OverlappingSegment = "overlapping-segment";
}
