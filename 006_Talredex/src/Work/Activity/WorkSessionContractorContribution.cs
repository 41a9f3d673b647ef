namespace Talredex.Work.Activity;

/// <summary>
/// One contractor's contribution describing how it worked — used when a session has several contractors.
/// </summary>
public record WorkSessionContractorContribution
{
    /// <summary>Contractor responsible for the contribution.</summary>
    public ContractorDisplay Contractor { get; init; } = new();

    /// <summary>Worker count from that contractor.</summary>
    public int WorkerCount { get; init; }
}

/// <summary>
/// Work time summary for a session or taskforce.
/// </summary>
public record WorkSessionTimeSummary
{
    /// <summary>Total operating hours.</summary>
    public decimal TotalHours { get; init; }

    /// <summary>
    /// Number of hourly workers counted when hours were derived from a group.
    /// Zero when hours were stated on the row.
    /// </summary>
    public int HourlyWorkerCount { get; init; }

    /// <summary>True when <see cref="TotalHours"/> was derived rather than stated.</summary>
    public bool IsEstimated { get; init; }
}

/// <summary>
/// Piecework quantities rolled up to a shared comparable unit when mixed.
/// </summary>
public record WorkSessionPieceworkSummary
{
    /// <summary>Total quantity in the comparable unit when that basis applies; otherwise zero.</summary>
    public decimal TotalQuantity { get; init; }

    /// <summary>True when all piecework rolls up to one comparable unit name.</summary>
    public bool HasComparableUnit { get; init; }

    /// <summary>Comparable unit name such as Rows, when applicable.</summary>
    public string? ComparableUnitName { get; init; }

    /// <summary>Per-unit totals.</summary>
    public WorkPieceUnitTotal[] Units { get; init; } = Array.Empty<WorkPieceUnitTotal>();
}

/// <summary>
/// Standardised participant records for operational reporting.
/// </summary>
public record WorkSessionWorkersResult
{
    /// <summary>Stable identity of the rolled-up session or taskforce.</summary>
    public Talredex.Work.Sessions.WorkSessionIdentity SessionIdentity { get; init; } = new();

    /// <summary>Legacy PreSumus session composite — identifies which session was rolled up.</summary>
    public WorkSessionKey SessionKey { get; init; } = new();

    /// <summary>Session title copied from the resolved employee-day row.</summary>
    public string Title { get; init; } = "";

    /// <summary>Timestamp at which this packet was generated.</summary>
    public DateTimeOffset GeneratedAt { get; init; } = DateTimeOffset.UtcNow;

    /// <summary>Rolled-up roster and resource totals.</summary>
    public Talredex.Work.Sessions.WorkSessionRollup Rollup { get; init; } = new();

    /// <summary>Ordered worker records.</summary>
    public WorkSessionWorker[] Workers { get; init; } = Array.Empty<WorkSessionWorker>();

    /// <summary>
    /// Best-effort internal rankings.
    /// Empty when no ranking could be computed.
    /// </summary>
    public WorkRanking[] Rankings { get; init; } = Array.Empty<WorkRanking>();

    /// <summary>Recoverable issues, for example malformed sundry JSON.</summary>
    public WorkActivityError[] Errors { get; init; } = Array.Empty<WorkActivityError>();
}
