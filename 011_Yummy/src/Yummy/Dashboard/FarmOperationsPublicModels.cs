/*
 * Immutable records that carry dashboard data: season picking totals by work date with optional
 * per-unit breakdowns, plus per-activity and per-location worker summaries.
 */
using System;
using System.Collections.Generic;

namespace Yummy.Dashboard;

/// <summary>
/// UnitSeries defaults to null, so a payload built without it has no per-unit breakdown rather than
/// an empty list.
/// </summary>
public sealed record FarmDashboardSeasonPickingTotalsPayload(
	DateOnly SeasonStartDate,
	DateOnly SeasonEndDate,
	DateOnly ThroughDate,
	string OuterMetricLabel,
	IReadOnlyList<FarmDashboardSeasonPickingTotalPoint> Points,
	IReadOnlyList<FarmDashboardSeasonPickingUnitSeries>? UnitSeries = null);

public sealed record FarmDashboardSeasonPickingTotalPoint(
	DateOnly WorkDate,
	decimal KilosPicked,
	decimal OutersPicked,
	int RowCount);

/// <summary>
/// Its points have the same fields as the season-wide total points, but for a single unit.
/// </summary>
public sealed record FarmDashboardSeasonPickingUnitSeries(
	string UnitName,
	string UnitDetail,
	string Label,
	bool IsRubbish,
	IReadOnlyList<FarmDashboardSeasonPickingUnitPoint> Points);

public sealed record FarmDashboardSeasonPickingUnitPoint(
	DateOnly WorkDate,
	decimal KilosPicked,
	decimal OutersPicked,
	int RowCount);

public sealed record FarmOperationsActivitySummary(
	string ActivityName,
	int WorkerCount,
	int SessionCount);

public sealed record FarmOperationsLocationWorkSummary(
	string LocationName,
	int WorkerCount,
	decimal EstimatedWorkerHours);
