namespace Talredex.ReadModels
{
    /// <summary>
    /// Zero is Unknown, so an unset value does not claim a delivery mode.
    /// </summary>
    public enum ReadModelDeliveryMode
    {
        Unknown = 0,
        Live = 1,
        Cached = 2
    }

    /// <summary>
    /// Numeric values are kept equal to DashboardFreshnessState.
    /// </summary>
    public enum ReadModelFreshnessState
    {
        Unknown = 0,
        Fresh = 1,
        Stale = 2,
        Assembling = 3,
        Partial = 4,
        Failed = 5,
        NotAvailable = 6,
        // Names callers use for the values above, and values they need beside them.
        Loading = Assembling,
        Rebuilding = Assembling,
        Refreshing = Partial,
        Unavailable = Failed,
        Unsupported = NotAvailable,
        Missing = NotAvailable
    }
}
