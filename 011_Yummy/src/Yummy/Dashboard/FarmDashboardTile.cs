/*
 * Two sets of tile string constants, one of ids and one of types. Some strings appear in both
 * sets, so an id and a type can hold the same text.
 */
namespace Yummy.Dashboard;

public static class FarmDashboardTileIds
{
	public const string TodayWorkforce = "today-workforce";
	public const string TodayPicked = "today-picked";
	public const string SyncHealth = "sync-health";
	public const string Awol = "awol";
	public const string SeasonPickingTotals = "season-picking-totals";
	public const string Alerts = "alerts";
	public const string ActivityBreakdown = "activity-breakdown";
	public const string Sessions = "sessions";
}

/// <summary>
/// ActivityBreakdown and SeasonPickingTotals have the same value here as in the id set, so
/// comparing strings alone cannot tell an id from a type.
/// </summary>
public static class FarmDashboardTileTypes
{
	public const string ActivityBreakdown = "activity-breakdown";
	public const string AwolSummary = "awol-summary";
	public const string SeasonPickingTotals = "season-picking-totals";
	public const string SessionList = "session-list";
}
