namespace Talredex.Dashboard;

public enum DashboardFreshnessState
{
    /// <summary>
    /// Values match ReadModelFreshnessState one for one, which keeps conversion between them a
    /// plain cast.
    /// </summary>
    Unknown = 0,
    Fresh = 1,
    Stale = 2,
    Assembling = 3,
    Partial = 4,
    Failed = 5,
    NotAvailable = 6,
    // Names the tile definitions and the farm dashboard use for the states above.
    Actual = Fresh,
    Pending = Assembling,
    PartialError = Partial,
    Error = Failed,
    Unavailable = NotAvailable
}

public enum DashboardTileImportance
{
    /// <summary>
    /// Primary is zero, so an unset importance means Primary.
    /// </summary>
    Primary = 0,
    Secondary = 1,
    Optional = 2,
    Critical = 3,
    // Names the tile definitions and the farm dashboard use for the levels above.
    Important = Primary,
    Normal = Secondary
}

public enum DashboardTileStability
{
    /// <summary>
    /// Stable is zero, so an unset stability means Stable.
    /// </summary>
    Stable = 0,
    Trial = 1,
    Experimental = 2,
    // Whether the tile must always be returned or can exist only when data is available.
    Required = 3,
    Optional = 4
}

public static class DashboardTileVersions
{
    /// <summary>
    /// Version is a string, not a number.
    /// </summary>
    public const string V1 = "1";
}

public static class DashboardTileTypes
{
    /// <summary>
    /// Tile type keys are kebab-case strings matched exactly.
    /// </summary>
    public const string MetricSummary = "metric-summary";
    public const string StatusSummary = "status-summary";
    public const string AlertList = "alert-list";
}
