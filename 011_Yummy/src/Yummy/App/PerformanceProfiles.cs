/*
 * Enums choosing a picking profile and mini piece-rate break, time, pay and aggregation options;
 * each zero member is its type's default.
 */
namespace Yummy.App;

public enum PerformancePickingProfile
{
	PermissionDefault = 0,
	Standard = 1,
	Simplified = 2
}

public enum MiniPieceRateBreakSource
{
	Manual = 0,
	WorkerTimesMedian = 1
}

public enum MiniPieceRateTimeSource
{
	Manual = 0,
	DeclaredSession = 1,
	WorkerTimes = 2,
	PerformanceEvents = 3
}

public enum MiniPieceRatePayBy
{
	Kilograms = 0,
	Outer = 1,
	Inner = 2
}

public enum MiniPieceRateTimeAggregation
{
	Median = 0,
	Average = 1,
	First = 2,
	Last = 3
}
