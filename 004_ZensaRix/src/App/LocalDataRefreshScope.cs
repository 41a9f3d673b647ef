namespace ZensaRix.App;

/// <summary>The body of local data that a change marks dirty and a refresh request reloads.</summary>
public enum LocalDataRefreshScope
{
    People
}

/// <summary>Force refreshes at once; IfDirty refreshes only when a local change was recorded since the last refresh.</summary>
public enum LocalDataRefreshMode
{
    Force,
    IfDirty
}
