namespace Talredex.Work.Sessions;

public enum WorkSessionTimeBasis
{
    Unknown = 0,
    Declared = 1,
    WorkerAverage = 2,
    OperationalEvidence = 3,
    SessionDefault = 4
}

public enum WorkSessionLifecycleState
{
    Unknown = 0,
    NotStarted = 1,
    Underway = 2,
    Ended = 3,
    Indeterminate = 4,
    // Names the legacy mapping and the work pages use for the states above.
    Ongoing = Underway,
    Closed = Ended,
    Complete = Ended
}

public enum WorkSessionDataCompletenessState
{
    Unknown = 0,
    Complete = 1,
    NeedsAttention = 2,
    InProgress = 3
}

public enum WorkSessionRollupCoverage
{
    Unknown = 0,
    SourceSummary = 1,
    AccessibleContributions = 2,
    // Names callers use for the values above, and values they need beside them.
    SummaryOnly = SourceSummary,
    Participants = AccessibleContributions
}

public enum WorkSessionStatusBasis
{
    Unknown = 0,
    Explicit = 1,
    Observed = 2,
    Inferred = 3,
    TimedOut = 4,
    SourceDetermined = 5,
    // No basis recorded.
    None = Unknown
}

public enum WorkSessionRollupQuality
{
    Unknown = 0,
    Reliable = 1,
    Estimated = 2,
    Questionable = 3,
    // Names callers use for the values above, and values they need beside them.
    Confirmed = Reliable
}

public static class WorkSourceSystems
{
    /// <summary>
    /// Source system names are matched as exact strings.
    /// </summary>
    public const string FarmDb = "FarmDb";
}
