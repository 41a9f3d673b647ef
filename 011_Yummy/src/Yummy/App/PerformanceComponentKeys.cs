/*
 * Holds string keys for performance components and an enum for the default picking ranking sort.
 * Every key follows a "group.name" pattern with the group first (overview, sessions, header,
 * units, ranking, action or reporter), so related keys share a prefix.
 */
namespace Yummy.App;

/// <summary>
/// These are const values, which are copied into each caller at compile time, so a changed string
/// only reaches callers once they are rebuilt.
/// </summary>
public static class PerformanceComponentKeys
{
	public const string PickingOverview = "overview.picking";
	public const string PickingSessions = "sessions.picking";
	public const string BasicHeader = "header.basic";
	public const string PerformanceHeader = "header.performance";
	public const string PickingStatsHeader = "header.picking-stats";
	public const string RateApprovalUnits = "units.rate-approval";
	public const string UnitTotals = "units.totals";
	public const string DetailedPickingRanking = "ranking.picking-detailed";
	public const string SimplePickingRanking = "ranking.picking-simple";
	public const string ManualPicksAction = "action.manual-picks";
	public const string PickHistoryAction = "action.pick-history";
	public const string BlockVarietyAction = "action.block-variety";
	public const string PieceRateCalculatorAction = "action.piece-rate-calculator";
	public const string WorkerSnapTimeAction = "action.worker-snap-time";
	public const string WorkerPerformanceRecordsAction = "action.worker-performance-records";
	public const string MiniPieceRateCalculatorAction = "action.mini-piece-rate-calculator";
	public const string TransferPickingWorkerRecordsAction = "action.transfer-picking-worker-records";
	public const string PayPickingReporter = "reporter.picking-pay";
	public const string NoPayPickingReporter = "reporter.picking-no-pay";
	public const string BasicPickingReporter = "reporter.picking-basic";
}

/// <summary>
/// Explicit numbers keep each value fixed if members are reordered; ProductivityScore is 0, so it
/// is also the type's default.
/// </summary>
public enum PickingRankingDefaultSort
{
	ProductivityScore = 0,
	TotalKilograms = 1
}
