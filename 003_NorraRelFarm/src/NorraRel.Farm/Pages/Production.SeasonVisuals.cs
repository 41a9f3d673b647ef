/*
 * Turns a snapshot of packing rows, each with a work date, an employee and packed counts, into the
 * season charts and headline figures for the production page. PrepareSeasonVisualsAsync copies the
 * rows and builds the derived row sets and both Plotly figures on a background thread through
 * BuildSeasonVisuals. It writes them into the page's fields only after that build finishes
 * uncancelled, so a cancelled build leaves the previous charts in place. BuildProductionSummary
 * totals the same kind of rows and compares completed days through CalculateWindowChange,
 * CalculateMovingWindowTrend, SumKgsForWindow and PercentageChange. BuildWeeklyUnitChart turns
 * weekly kilograms for the top units into grouped-bar JSON for plotting.
 */
using Microsoft.AspNetCore.Components;
using NorraRel.Components.Charts;
using NorraRel.Farm.Contracts;
using System.Diagnostics;
using System.Globalization;
using Yummy.Packing.PunnetIssue;
using Yummy.Types;

namespace NorraRel.Farm.Pages;

public partial class Production
{
	/// <summary>
	/// notifyPreparing controls both renders, the one before the build and the one after it.
	/// includePrediction runs PreparePredictionAsync with the same token, and only once the visuals
	/// have been stored.
	/// </summary>
	private async Task PrepareSeasonVisualsAsync(CancellationToken token, bool notifyPreparing = true, bool includePrediction = false)
	{
		// The copy gives the background build its own fixed array, independent of any later change
		// to Rows.
		var rows = Rows.ToArray();
		isPreparingSeasonChart = true;
		chartTimingMessage = null;
		if (notifyPreparing)
			await InvokeAsync(StateHasChanged);

		var stopwatch = Stopwatch.StartNew();
		Diagnostics.Info("FMS Production page: preparing season visuals rows={0:N0}", rows.Length);

		try
		{
			// The token passed to Task.Run only stops the work from starting; a build already
			// running completes, and the check on the next line then drops its result before any
			// field is assigned.
			var visuals = await Task.Run(() => BuildSeasonVisuals(rows), token);
			token.ThrowIfCancellationRequested();

			unitRows = visuals.UnitRows;
			weeklyUnitRows = visuals.WeeklyUnitRows;
			dailyPacingRows = visuals.DailyPacingRows;
			weeklyUnitChart = visuals.WeeklyUnitChart;
			pacingChart = visuals.PacingChart;
			chartTimingMessage = $"{weeklyUnitRows.Count} weeks in {stopwatch.ElapsedMilliseconds:N0} ms";
			Diagnostics.Info(
				"FMS Production page: season visuals prepared rows={0:N0} unitRows={1:N0} weeklyRows={2:N0} pacingRows={3:N0} traces={4:N0} elapsedMs={5:N0}",
				rows.Length,
				unitRows.Count,
				weeklyUnitRows.Count,
				dailyPacingRows.Count,
				CountPlotlyTraces(weeklyUnitChart),
				stopwatch.ElapsedMilliseconds);
		}
		catch (OperationCanceledException)
		{
			Diagnostics.Info("FMS Production page: season visual preparation cancelled rows={0:N0} elapsedMs={1:N0}", rows.Length, stopwatch.ElapsedMilliseconds);
			return;
		}
		finally
		{
			// A cancelled run leaves isPreparingSeasonChart set, and only a run whose token is
			// still live clears it. That includes a run failing with any other exception, which
			// then propagates out of this method.
			if (!token.IsCancellationRequested)
				isPreparingSeasonChart = false;
		}

		if (includePrediction)
			await PreparePredictionAsync(token);

		if (notifyPreparing)
			await InvokeAsync(StateHasChanged);
	}

	/// <summary>
	/// Static and free of page state, so it can run on the thread pool; both charts are built from
	/// the derived rows rather than the raw ones.
	/// </summary>
	private static SeasonVisuals BuildSeasonVisuals(IReadOnlyList<PunnetPackingSeasonPerformanceDay> rows)
	{
		var unitRows = BuildUnitRows(rows);
		var weeklyUnitRows = BuildWeeklyUnitRows(rows);
		var dailyPacingRows = BuildDailyPacingRows(rows);

		return new SeasonVisuals(
			unitRows,
			weeklyUnitRows,
			dailyPacingRows,
			BuildWeeklyUnitChart(weeklyUnitRows),
			BuildPacingChart(dailyPacingRows));
	}

	private static ProductionSummary BuildProductionSummary(IReadOnlyList<PunnetPackingSeasonPerformanceDay> rows)
	{
		if (rows.Count == 0)
			return ProductionSummary.Empty();

		var today = DateTime.Today;
		// Any row in today's year anchors the summary on today. Otherwise it anchors on the latest
		// work date in the rows, and the day-on-average changes returned below become null.
		var isCurrentYearSelected = rows.Any(row => row.WorkDate.Date.Year == today.Year);
		var selectedWeekMonday = isCurrentYearSelected
			? today
			: rows.Select(row => row.WorkDate.Date).Max();
		// The week containing the anchor date sets the visible window, from its start date up to
		// but excluding start plus seven days.
		var selectedYummyWeek = YummyWeek.FromDate(selectedWeekMonday);
		var selectedWeekStart = selectedYummyWeek.Date.Date;
		var selectedWeekEnd = selectedWeekStart.AddDays(7);

		decimal totalKgs = 0;
		decimal totalOuters = 0;
		decimal totalInners = 0;
		var employees = new HashSet<int>();
		decimal selectedWeekKgs = 0;
		decimal selectedWeekOuters = 0;
		decimal selectedWeekInners = 0;
		decimal selectedWeekHours = 0;

		decimal visibleWeekKgs = 0;
		decimal visibleWeekInners = 0;
		var employeesWorkedThisWeek = new HashSet<int>();

		foreach (var row in rows)
		{
			totalKgs += row.KgsPacked;
			totalOuters += row.OuterCount;
			totalInners += row.InnerCount;
			employees.Add(row.EmployeeId);

			var rowDate = row.WorkDate.Date;
			// The selectedWeek totals, hours and employee set count only rows dated exactly on the
			// anchor date, a single day. The visibleWeek totals below cover the whole seven-day
			// window.
			if (rowDate == selectedWeekMonday)
			{
				selectedWeekKgs += row.KgsPacked;
				selectedWeekOuters += row.OuterCount;
				selectedWeekInners += row.InnerCount;
				selectedWeekHours += row.HoursWorked;
				employeesWorkedThisWeek.Add(row.EmployeeId);
			}

			if (rowDate >= selectedWeekStart && rowDate < selectedWeekEnd)
			{
				visibleWeekKgs += row.KgsPacked;
				visibleWeekInners += row.InnerCount;
			}
		}

		// Today is left out, so averages and trends compare finished days only.
		var completedDailyTotals = BuildCompletedDailyTotals(rows, today);
		// Takes the seven latest days that have rows, not seven calendar days; with days of 300,
		// 330 and 360 outers the average is 330.
		var recentDays = completedDailyTotals
			.OrderByDescending(row => row.WorkDate)
			.Take(7)
			.ToArray();
		var averageDailyOuters = recentDays.Length == 0
			? 0
			: recentDays.Sum(row => row.OuterCount) / recentDays.Length;
		var averageDailyHours = recentDays.Length == 0
			? 0
			: recentDays.Sum(row => row.HoursWorked) / recentDays.Length;

		// Returns a fraction, not a percent: 1,100 kg in the seven days before today against 1,000
		// kg in the seven days before those gives 0.1.
		var weeklyChangePercent = CalculateWindowChange(completedDailyTotals, today, 7, 0);
		// Four windows give three changes, at offsets 0 to 2, and this is their average.
		var weeklyTrendPercent = CalculateMovingWindowTrend(completedDailyTotals, today, 7, 4);
		var fourWeekChangePercent = CalculateWindowChange(completedDailyTotals, today, 28, 0);
		var fourWeekTrendPercent = CalculateMovingWindowTrend(completedDailyTotals, today, 28, 4);
		var mainOuterContainerName = SelectMainContainerName(rows, row => row.OuterContainerName, "box");
		var mainInnerContainerName = SelectMainContainerName(rows, row => row.InnerContainerName, "punnet");
		var outerLabelBase = PluraliseContainerName(mainOuterContainerName, totalOuters);
		var innerLabelBase = PluraliseContainerName(mainInnerContainerName, totalInners);
		var selectedWeekEmployeeCount = employeesWorkedThisWeek.Count;
		var selectedCurrentDayLabel = "Today";
		var selectedCurrentDayRange = isCurrentYearSelected
			? selectedWeekMonday.ToString("ddd d MMM", CultureInfo.InvariantCulture)
			: "current season only";
		var selectedWeekLabel = selectedWeekMonday == today ? "This Week" : "Selected Week";
		// Year and week are zero-padded, so week 5 ends in W05.
		var selectedWeekRange = $"{selectedYummyWeek.Year:0000}W{selectedYummyWeek.Week:00}";

		// Day-on-average changes are given only for the current year. Kg per employee uses the
		// anchor-day staff count and is 0 when nobody worked.
		return new ProductionSummary(
			totalKgs,
			totalOuters,
			totalInners,
			employees.Count,
			outerLabelBase,
			innerLabelBase,
			selectedCurrentDayLabel,
			selectedCurrentDayRange,
			selectedWeekLabel,
			selectedWeekRange,
			selectedWeekKgs,
			selectedWeekOuters,
			selectedWeekInners,
			selectedWeekHours,
			isCurrentYearSelected ? PercentageChange(selectedWeekOuters, averageDailyOuters) : null,
			isCurrentYearSelected ? PercentageChange(selectedWeekHours, averageDailyHours) : null,
			selectedWeekEmployeeCount,
			selectedWeekEmployeeCount == 0 ? 0 : selectedWeekKgs / selectedWeekEmployeeCount,
			visibleWeekKgs,
			visibleWeekInners,
			weeklyChangePercent,
			weeklyTrendPercent,
			fourWeekChangePercent,
			fourWeekTrendPercent,
			isCurrentYearSelected);
	}

	/// <summary>
	/// Groups by calendar day and returns days in ascending order; days with no rows are absent
	/// rather than zero.
	/// </summary>
	private static IReadOnlyList<ProductionDailyTotal> BuildCompletedDailyTotals(
		IReadOnlyList<PunnetPackingSeasonPerformanceDay> rows,
		DateTime today)
	{
		// Exclude today until the shift has finished; partial days make trend percentages misleading.
		return rows
			.Where(row => row.WorkDate.Date < today)
			.GroupBy(row => row.WorkDate.Date)
			.Select(group => new ProductionDailyTotal(
				group.Key,
				group.Sum(row => row.KgsPacked),
				group.Sum(row => row.OuterCount),
				group.Sum(row => row.HoursWorked)))
			.OrderBy(row => row.WorkDate)
			.ToArray();
	}

	/// <summary>
	/// Compares the window at offsetWindows with the one just before it; a zero total in that
	/// earlier window yields null.
	/// </summary>
	private static decimal? CalculateWindowChange(
		IReadOnlyList<ProductionDailyTotal> rows,
		DateTime today,
		int windowDays,
		int offsetWindows)
	{
		var current = SumKgsForWindow(rows, today, windowDays, offsetWindows);
		var previous = SumKgsForWindow(rows, today, windowDays, offsetWindows + 1);
		return PercentageChange(current, previous);
	}

	private static decimal? CalculateMovingWindowTrend(
		IReadOnlyList<ProductionDailyTotal> rows,
		DateTime today,
		int windowDays,
		int pointCount)
	{
		var values = new List<decimal>();
		// The range yields pointCount - 1 offsets, so a pointCount of 1 or less gives no values
		// and null. Windows with a zero previous total are skipped, not counted as zero.
		foreach (var offset in Enumerable.Range(0, Math.Max(0, pointCount - 1)))
		{
			var value = CalculateWindowChange(rows, today, windowDays, offset);
			if (value.HasValue)
				values.Add(value.Value);
		}

		return values.Count == 0 ? null : values.Average();
	}

	private static decimal SumKgsForWindow(
		IReadOnlyList<ProductionDailyTotal> rows,
		DateTime today,
		int windowDays,
		int offsetWindows)
	{
		// Windows step back from the start of today: windowDays 7 at offset 1 spans today-14
		// inclusive to today-7 exclusive.
		var endExclusive = today.Date.AddDays(-windowDays * offsetWindows);
		var startInclusive = endExclusive.AddDays(-windowDays);
		return rows
			.Where(row => row.WorkDate >= startInclusive && row.WorkDate < endExclusive)
			.Sum(row => row.KgsPacked);
	}

	private static decimal? PercentageChange(decimal current, decimal previous)
	{
		// Returns null rather than dividing by zero when the previous value is 0; a negative
		// result means a drop.
		return previous == 0 ? null : (current - previous) / previous;
	}

	private static AgrPlotlyFigure BuildWeeklyUnitChart(IReadOnlyList<WeeklyUnitProductionRow> weeklyRows)
	{
		// The empty case also keeps the First and Last calls further down from throwing.
		if (weeklyRows.Count == 0)
			return EmptyPlotlyFigure();

		// One entry per distinct week, ordered by start date, forms the shared x axis for every
		// trace.
		var weeks = weeklyRows
			.GroupBy(row => new { row.Year, row.Week, row.WeekStart })
			.OrderBy(group => group.Key.WeekStart)
			.Select(group => new { group.Key.Year, group.Key.Week, WeekStart = group.Key.WeekStart })
			.ToArray();

		// Top 12 units, ordered by season kgs; grouped bars keep them side by side.
		var units = weeklyRows
			.GroupBy(row => new { row.Name, row.Detail })
			.OrderByDescending(group => group.Sum(row => row.KgsPacked))
			.Take(12)
			.Select(group => group.Key)
			.ToArray();

		var traces = units.Select((unit, index) =>
		{
			// Keyed by year-week text; each unit must have at most one row per week, since
			// ToDictionary throws on a duplicate key.
			var pointsByWeek = weeklyRows
				.Where(row => row.Name == unit.Name && row.Detail == unit.Detail)
				.ToDictionary(
					row => $"{row.Year:0000}W{row.Week:00}",
					row => row.KgsPacked);
			// Colours repeat once the index passes the palette length.
			var color = ChartPalette[index % ChartPalette.Length];

			return (object)new Dictionary<string, object?>
			{
				// Weeks with no row for this unit plot as 0, so each y array lines up with the
				// shared x dates. customdata carries the year-week text for the hover label, the
				// doubled braces emit Plotly's %{...} placeholders, and the empty extra tag hides
				// the secondary trace box.
				["type"] = "bar",
				["name"] = FormatUnitLabel(unit.Name, unit.Detail),
				["x"] = weeks.Select(week => week.WeekStart.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture)).ToArray(),
				["y"] = weeks.Select(week => pointsByWeek.TryGetValue($"{week.Year:0000}W{week.Week:00}", out var kgs) ? kgs : 0m).ToArray(),
				["marker"] = new Dictionary<string, object?>
				{
					["color"] = color.Fill,
					["line"] = new Dictionary<string, object?>
					{
						["color"] = color.Line,
						["width"] = 1
					}
				},
				["customdata"] = weeks.Select(week => $"{week.Year:0000}W{week.Week:00}").ToArray(),
				["hovertemplate"] = $"{FormatUnitLabel(unit.Name, unit.Detail)}<br>%{{customdata}}<br>%{{y:,.0f}} kg<extra></extra>"
			};
		}).ToArray();

		// The axis runs seven days past the last week's start so that week's bars sit fully inside
		// the plot.
		var firstWeekStart = weeks.First().WeekStart;
		var lastWeekStart = weeks.Last().WeekStart;
		var rangeEnd = lastWeekStart.AddDays(7);
		// Monthly ticks are anchored on the first day of the first week's month and labelled with
		// the month abbreviation.
		var monthStart = new DateTime(firstWeekStart.Year, firstWeekStart.Month, 1);
		var layout = new Dictionary<string, object?>
		{
			["height"] = 360,
			["autosize"] = true,
			["margin"] = new Dictionary<string, object?>
			{
				["l"] = 70,
				["r"] = 14,
				["t"] = 8,
				["b"] = 34,
				["pad"] = 0
			},
			["paper_bgcolor"] = "rgba(0,0,0,0)",
			["plot_bgcolor"] = "rgba(0,0,0,0)",
			["barmode"] = "group",
			["bargap"] = 0.18,
			["bargroupgap"] = 0.04,
			["showlegend"] = true,
			["legend"] = new Dictionary<string, object?>
			{
				["orientation"] = "h",
				["x"] = 0,
				["xanchor"] = "left",
				["y"] = 1.08,
				["yanchor"] = "bottom",
				["font"] = new Dictionary<string, object?>
				{
					["size"] = 10
				}
			},
			["xaxis"] = new Dictionary<string, object?>
			{
				["type"] = "date",
				["range"] = new[]
				{
					firstWeekStart.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture),
					rangeEnd.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture)
				},
				["tick0"] = monthStart.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture),
				["dtick"] = "M1",
				["tickformat"] = "%b",
				["showgrid"] = true,
				["gridcolor"] = "rgba(31, 41, 51, .12)"
			},
			["yaxis"] = new Dictionary<string, object?>
			{
				["title"] = "kg packed",
				["rangemode"] = "tozero",
				["showgrid"] = true,
				["gridcolor"] = "rgba(31, 41, 51, .12)"
			}
		};

		// Traces, layout and the shared default config are each serialised to JSON separately.
		return new AgrPlotlyFigure(ToJson(traces), ToJson(layout), ToJson(DefaultPlotlyConfig));
	}
}
