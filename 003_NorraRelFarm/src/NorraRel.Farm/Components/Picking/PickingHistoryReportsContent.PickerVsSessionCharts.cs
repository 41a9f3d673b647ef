/*
 * Builds the scatter chart that sets one picker's daily kg/hr against session statistics across
 * the selected date range. BuildPickerVsSessionChart reads the selected trend points and shifts
 * every day number so the earliest day becomes x = 0. It then dispatches on the selected
 * performance mode to a mode-specific builder. The builders here plot each series either as its
 * difference from the point's overall average or as an index where that average reads 100. A mode
 * that matches none of the constants gets the raw kg/hr chart, built in place. Every builder
 * passes the datasets list to the band helpers first, then appends the picker line and reference
 * series, leaving out reference points whose value is not above zero.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Routing;
using NorraRel.Components.Charts;
using NorraRel.Farm.Contracts;
using System.Linq;
using System.IO.Compression;

namespace NorraRel.Farm.Components.Picking;

public partial class PickingHistoryReportsContent : ComponentBase, IDisposable
{
    /// <summary>
    /// The three mode strings are compared to selectedPickerPerformanceMode with ordinary
    /// case-sensitive string equality. A value that differs in case or spacing matches none of them
    /// and falls through to the raw kg/hr chart.
    /// </summary>
    private const string IndexedPickerPerformanceMode = "Indexed";
    private const string VsAveragePickerPerformanceMode = "Vs Average";
    private const string ZScorePickerPerformanceMode = "Z-score";

    private AgrChartModel BuildPickerVsSessionChart()
    {
        var points = SelectedPickerTrend;
        // An empty trend returns here, before the Min call below, which would throw on an empty
        // sequence.
        if (points.Count == 0)
        {
            return EmptyChart("Day in range", "kg/hr");
        }

        // origin is the earliest day number among the points, and every x value is an offset from
        // it: days 12, 13 and 15 plot at x = 0, 1 and 3. Each mode builder receives this same
        // origin, so x positions line up across modes.
        var origin = points.Min(static point => point.DayNumber);
        if (selectedPickerPerformanceMode == IndexedPickerPerformanceMode)
        {
            return BuildIndexedPickerVsSessionChart(points, origin);
        }

        if (selectedPickerPerformanceMode == VsAveragePickerPerformanceMode)
        {
            return BuildVsAveragePickerVsSessionChart(points, origin);
        }

        if (selectedPickerPerformanceMode == ZScorePickerPerformanceMode)
        {
            return BuildZScorePickerVsSessionChart(points, origin);
        }

        // Raw mode: the band helper gets mappers for the average and P25 at their plain kg/hr
        // values, plus a filter that admits only points with both P25 and P75 above zero. Its
        // datasets enter the list ahead of the line series appended below.
        var datasets = new List<AgrChartDataset>();
        AddDistributionBands(
            datasets,
            points,
            point => new AgrChartPoint(point.DayNumber - origin, point.Average),
            point => new AgrChartPoint(point.DayNumber - origin, point.P25),
            point => point.P25 > 0m && point.P75 > 0m);

        // The picker series plots every point, zero averages included, and its label falls back to
        // "Picker" when no ranking is selected. The rolling, session average, min and max series
        // skip values that are not above zero, so a missing statistic leaves a gap instead of a
        // drop to the axis.
        datasets.AddRange(
        [
            new AgrChartDataset(
                SelectedRanking?.EmployeeName ?? "Picker",
                points.Select(point => new AgrChartPoint(point.DayNumber - origin, point.Average)).ToArray(),
                "rgb(37, 99, 235)",
                "rgba(37, 99, 235, 0.22)",
                Fill: true,
                BorderWidth: 0.18m,
                PointRadius: 2.5m),
            new AgrChartDataset(
                "Rolling average",
                points.Where(point => point.RollingAverage > 0m).Select(point => new AgrChartPoint(point.DayNumber - origin, point.RollingAverage)).ToArray(),
                "rgb(15, 118, 110)",
                "rgba(15, 118, 110, 0.2)",
                Fill: true,
                BorderWidth: 0.22m,
                PointRadius: 2m),
            new AgrChartDataset(
                "Session average",
                points.Where(point => point.SessionAverage > 0m).Select(point => new AgrChartPoint(point.DayNumber - origin, point.SessionAverage)).ToArray(),
                "rgb(217, 119, 6)",
                "rgba(217, 119, 6, 0.18)",
                Fill: true,
                BorderWidth: 0.12m,
                PointRadius: 2m),
            new AgrChartDataset(
                "Session min",
                points.Where(point => point.SessionMinimum > 0m).Select(point => new AgrChartPoint(point.DayNumber - origin, point.SessionMinimum)).ToArray(),
                "rgba(107, 114, 128, 0.55)",
                "rgba(107, 114, 128, 0.12)",
                Fill: true,
                BorderWidth: 0.08m,
                PointRadius: 1m),
            new AgrChartDataset(
                "Session max",
                points.Where(point => point.SessionMaximum > 0m).Select(point => new AgrChartPoint(point.DayNumber - origin, point.SessionMaximum)).ToArray(),
                "rgba(107, 114, 128, 0.75)",
                "rgba(107, 114, 128, 0.12)",
                Fill: true,
                BorderWidth: 0.08m,
                PointRadius: 1m)
        ]);

        // The options have the same positional shape in all three builders here and differ only in
        // the y caption and the trailing unit string, which is plain kg/hr in this mode.
        return new AgrChartModel(
            "scatter",
            datasets,
            new AgrChartOptions(
                null,
                "Days from range start",
                "kg/hr",
                null,
                false,
                true,
                true,
                false,
                "kg/hr",
                null));
    }

    /// <summary>
    /// Plots every series as its difference from the point's OverallAverage, so the group average
    /// sits at 0. For example, an Average of 52 against an OverallAverage of 48 plots at +4, and a
    /// P25 of 45 plots at -3. Points whose OverallAverage is not above zero are dropped first. If
    /// none remain, the empty chart is returned.
    /// </summary>
    private static AgrChartModel BuildZScorePickerVsSessionChart(IReadOnlyList<PickerTrendPoint> points, int origin)
    {
        // Despite its name, ordered keeps the input order of the points and is only filtered.
        var ordered = points.Where(point => point.OverallAverage > 0m).ToArray();
        if (ordered.Length == 0)
        {
            return EmptyChart("Days from range start", "kg/hr");
        }

        var datasets = new List<AgrChartDataset>();
        // Both band helpers receive the same shifted mappers and the same filter requiring P25 and
        // P75 above zero, and they run before the line series are added.
        AddDistributionBands(
            datasets,
            ordered,
            point => new AgrChartPoint(point.DayNumber - origin, point.Average - point.OverallAverage),
            point => new AgrChartPoint(point.DayNumber - origin, point.P25 - point.OverallAverage),
            point => point.P25 > 0m && point.P75 > 0m);

        AddInterquartileBand(
            datasets,
            ordered,
            point => new AgrChartPoint(point.DayNumber - origin, point.Average - point.OverallAverage),
            point => new AgrChartPoint(point.DayNumber - origin, point.P25 - point.OverallAverage),
            point => point.P25 > 0m && point.P75 > 0m);

        // The picker's name comes from the first kept point, which the length check above
        // guarantees exists. The Group average series is a flat line at 0 across every kept day.
        // The P25, P75, Min and Max series drop points whose raw value is not above zero before
        // the subtraction, so a missing statistic is not drawn as a large negative offset.
        datasets.AddRange(
        [
            new AgrChartDataset(
                ordered[0].EmployeeName,
                ordered.Select(point => new AgrChartPoint(point.DayNumber - origin, point.Average - point.OverallAverage)).ToArray(),
                "rgb(37, 99, 235)",
                "rgba(37, 99, 235, 0.18)",
                Fill: true,
                BorderWidth: 0.18m,
                PointRadius: 2.5m),
            new AgrChartDataset(
                "Group average",
                ordered.Select(point => new AgrChartPoint(point.DayNumber - origin, 0m)).ToArray(),
                "rgba(22, 50, 46, 0.72)",
                "rgba(22, 50, 46, 0.08)",
                Fill: true,
                BorderWidth: 0m,
                PointRadius: 1.4m),
            new AgrChartDataset(
                "P25",
                ordered.Where(point => point.P25 > 0m).Select(point => new AgrChartPoint(point.DayNumber - origin, point.P25 - point.OverallAverage)).ToArray(),
                "rgba(15, 118, 110, 0.42)",
                "rgba(15, 118, 110, 0.08)",
                Fill: true,
                BorderWidth: 0.12m,
                PointRadius: 1.2m),
            new AgrChartDataset(
                "P75",
                ordered.Where(point => point.P75 > 0m).Select(point => new AgrChartPoint(point.DayNumber - origin, point.P75 - point.OverallAverage)).ToArray(),
                "rgba(15, 118, 110, 0.58)",
                "rgba(15, 118, 110, 0.08)",
                Fill: true,
                BorderWidth: 0.12m,
                PointRadius: 1.2m),
            new AgrChartDataset(
                "Min",
                ordered.Where(point => point.SessionMinimum > 0m).Select(point => new AgrChartPoint(point.DayNumber - origin, point.SessionMinimum - point.OverallAverage)).ToArray(),
                "rgba(107, 114, 128, 0.36)",
                "rgba(107, 114, 128, 0.06)",
                Fill: true,
                BorderWidth: 0.08m,
                PointRadius: 1m),
            new AgrChartDataset(
                "Max",
                ordered.Where(point => point.SessionMaximum > 0m).Select(point => new AgrChartPoint(point.DayNumber - origin, point.SessionMaximum - point.OverallAverage)).ToArray(),
                "rgba(107, 114, 128, 0.48)",
                "rgba(107, 114, 128, 0.06)",
                Fill: true,
                BorderWidth: 0.08m,
                PointRadius: 1m)
        ]);

        // The y caption states that values are offsets in kg/hr from the group average, while the
        // unit string stays kg/hr.
        return new AgrChartModel(
            "scatter",
            datasets,
            new AgrChartOptions(
                null,
                "Days from range start",
                "kg/hr from group average",
                null,
                false,
                true,
                true,
                false,
                "kg/hr",
                null));
    }

    /// <summary>
    /// Expresses every series as a percentage of the point's OverallAverage through
    /// IndexAgainstAverage. Points whose OverallAverage is not above zero are filtered out first,
    /// so the zero-average branch of that helper is never reached from this builder. An empty
    /// result returns the empty chart with an index caption.
    /// </summary>
    private static AgrChartModel BuildIndexedPickerVsSessionChart(IReadOnlyList<PickerTrendPoint> points, int origin)
    {
        var ordered = points.Where(point => point.OverallAverage > 0m).ToArray();
        if (ordered.Length == 0)
        {
            return EmptyChart("Days from range start", "index");
        }

        var datasets = new List<AgrChartDataset>();
        // The bands use the indexed average and P25 with the same P25/P75 filter as the other
        // modes, so band membership does not depend on the mode.
        AddDistributionBands(
            datasets,
            ordered,
            point => new AgrChartPoint(point.DayNumber - origin, IndexAgainstAverage(point.Average, point.OverallAverage)),
            point => new AgrChartPoint(point.DayNumber - origin, IndexAgainstAverage(point.P25, point.OverallAverage)),
            point => point.P25 > 0m && point.P75 > 0m);

        AddInterquartileBand(
            datasets,
            ordered,
            point => new AgrChartPoint(point.DayNumber - origin, IndexAgainstAverage(point.Average, point.OverallAverage)),
            point => new AgrChartPoint(point.DayNumber - origin, IndexAgainstAverage(point.P25, point.OverallAverage)),
            point => point.P25 > 0m && point.P75 > 0m);

        // The group average is a flat line at 100. A picker averaging 60 on a day whose
        // OverallAverage is 50 plots at 120, and a P25 of 40 on that day plots at 80. Reference
        // series still skip raw values that are not above zero, because the index of a zero would
        // plot at 0.
        datasets.AddRange(
        [
            new AgrChartDataset(
                ordered[0].EmployeeName,
                ordered.Select(point => new AgrChartPoint(point.DayNumber - origin, IndexAgainstAverage(point.Average, point.OverallAverage))).ToArray(),
                "rgb(37, 99, 235)",
                "rgba(37, 99, 235, 0.18)",
                Fill: true,
                BorderWidth: 0.18m,
                PointRadius: 2.5m),
            new AgrChartDataset(
                "Group average",
                ordered.Select(point => new AgrChartPoint(point.DayNumber - origin, 100m)).ToArray(),
                "rgba(22, 50, 46, 0.72)",
                "rgba(22, 50, 46, 0.08)",
                Fill: true,
                BorderWidth: 0m,
                PointRadius: 1.4m),
            new AgrChartDataset(
                "P25",
                ordered.Where(point => point.P25 > 0m).Select(point => new AgrChartPoint(point.DayNumber - origin, IndexAgainstAverage(point.P25, point.OverallAverage))).ToArray(),
                "rgba(15, 118, 110, 0.42)",
                "rgba(15, 118, 110, 0.08)",
                Fill: true,
                BorderWidth: 0.12m,
                PointRadius: 1.2m),
            new AgrChartDataset(
                "P75",
                ordered.Where(point => point.P75 > 0m).Select(point => new AgrChartPoint(point.DayNumber - origin, IndexAgainstAverage(point.P75, point.OverallAverage))).ToArray(),
                "rgba(15, 118, 110, 0.58)",
                "rgba(15, 118, 110, 0.08)",
                Fill: true,
                BorderWidth: 0.12m,
                PointRadius: 1.2m),
            new AgrChartDataset(
                "Min",
                ordered.Where(point => point.SessionMinimum > 0m).Select(point => new AgrChartPoint(point.DayNumber - origin, IndexAgainstAverage(point.SessionMinimum, point.OverallAverage))).ToArray(),
                "rgba(107, 114, 128, 0.36)",
                "rgba(107, 114, 128, 0.06)",
                Fill: true,
                BorderWidth: 0.08m,
                PointRadius: 1m),
            new AgrChartDataset(
                "Max",
                ordered.Where(point => point.SessionMaximum > 0m).Select(point => new AgrChartPoint(point.DayNumber - origin, IndexAgainstAverage(point.SessionMaximum, point.OverallAverage))).ToArray(),
                "rgba(107, 114, 128, 0.48)",
                "rgba(107, 114, 128, 0.06)",
                Fill: true,
                BorderWidth: 0.08m,
                PointRadius: 1m)
        ]);

        // Both the y caption and the unit string say index rather than kg/hr, since every plotted
        // value here is a percentage of the day's OverallAverage.
        return new AgrChartModel(
            "scatter",
            datasets,
            new AgrChartOptions(
                null,
                "Days from range start",
                "Index, group average = 100",
                null,
                false,
                true,
                true,
                false,
                "index",
                null));
    }

    /// <summary>
    /// Rescales a value so that the day's average reads 100: 120 is 20% above the average. A zero
    /// average has no scale and gives 0.
    /// </summary>
    private static decimal IndexAgainstAverage(decimal value, decimal average) =>
        average == 0m ? 0m : value / average * 100m;
}
