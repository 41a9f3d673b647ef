using System;
using System.Text.Json;

namespace Talredex.Dashboard;

// Second copy, not built: DashboardContracts.cs holds the one declaration of these three enums,
// with the members of both copies.
#if SECOND_COPY
/// <summary>
/// Whether the tile must always be returned or can exist only when data is available.
/// </summary>
public enum DashboardTileStability
{
    /// <summary>
    /// Required comes first and is the default value of a new DashboardTileStability.
    /// </summary>
    Required,
    Optional
}

/// <summary>
/// Relative display priority for a tile.
/// </summary>
public enum DashboardTileImportance
{
    Normal,
    Primary,
    Critical
}

/// <summary>
/// Whether the tile data is ready, building, or failed.
/// </summary>
public enum DashboardFreshnessState
{
    /// <summary>
    /// Fresh is the default value, so a tile state that is never set reads as ready.
    /// </summary>
    Fresh,
    Pending,
    Unavailable
}

#endif

/// <summary>
/// Backend definition for a dashboard tile, including typed payload construction.
/// </summary>
public sealed record DashboardTile(
    string                      Id,
    string                      Type,
    string                      Version,
    string                      Title,
    DashboardTileStability      Stability,
    DashboardTileImportance     Importance,
    DashboardFreshnessState     FreshnessState,
    DateTimeOffset?             DataAsOf,
    string?                     DrillInRoute,
    JsonElement                 Payload
)
{
    /// <summary>
    /// The payload is serialized with default JsonSerializer options, so property names keep their
    /// C# casing unless the payload type sets its own attributes.
    /// </summary>
    public static DashboardTile Create<TPayload>(
        string                      id,
        string                      type,
        string                      version,
        string                      title,
        DashboardTileStability      stability,
        DashboardTileImportance     importance,
        DashboardFreshnessState     freshnessState,
        DateTimeOffset?             dataAsOf,
        string?                     drillInRoute,
        TPayload                    payload
    )
    {
        // Serializing here gives the tile its own JSON copy, so later changes to the payload
        // object do not reach the tile.
        var clonedPayload = JsonSerializer.SerializeToElement(payload);
        return new DashboardTile(id, type, version, title, stability, importance, freshnessState, dataAsOf, drillInRoute, clonedPayload);
    }

    /// <summary>
    /// These are init-only and left out of the constructor, so they default to null and false
    /// unless set with an object initializer or a with-expression.
    /// </summary>
    public TimeSpan?        SuggestedRetryDelay { get; init; }
    public bool             RefreshInProgress   { get; init; }
}

/// <summary>
/// Dashboard-level notice that is not tied to one tile.
/// </summary>
public sealed record DashboardMessage(
    string Severity,
    string Title,
    string Detail
);
