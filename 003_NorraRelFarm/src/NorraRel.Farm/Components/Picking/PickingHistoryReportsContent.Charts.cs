/*
 * Builds the chart models for the picking history reports, turning picker trend points, rankings,
 * score sessions, hourly scores and unit-detail points into scatter-type AgrChartModel objects of
 * labelled, coloured datasets. Most builders read the component's own state (rankings, the
 * selected score and hourly lists, unitDetailSnapshot and selectedUnitDetailKey), while the
 * vs-average builder is static and takes its points and day origin as arguments. Builders that
 * return early on no data use EmptyChart; the others place each day at an x value of its DayNumber
 * minus an origin day. GetSelectedUnitDetailPoints filters the unit-detail snapshot down to the
 * selected key.
 */
#pragma warning disable BL0013
using System.Diagnostics.CodeAnalysis;
using Microsoft.AspNetCore.Components;
using NorraRel.Components.Charts;
using NorraRel.Farm.Contracts;

namespace NorraRel.Farm.Components.Picking;

public partial class PickingHistoryReportsContent : ComponentBase, IDisposable
{
    /// <summary>
    /// Draws one picker's daily kg/hr against the group average, with percentile bands and lines
    /// behind it; x is days after the caller's origin, so with origin equal to 1 March's DayNumber
    /// a point on 4 March sits at x = 3.
    /// </summary>
    private static AgrChartModel BuildVsAveragePickerVsSessionChart(IReadOnlyList<PickerTrendPoint> points, int origin)
    {
        // Only days that have a group average are kept, in the order they arrive; if none have
        // one, an empty chart is returned instead of an empty dataset list.
        PickerTrendPoint[] orderedPoints = points.Where(point => point.GroupAverageForDayKgsPerHour.HasValue).ToArray();
        if (orderedPoints.Length == 0) return EmptyChart("Days from range start", "kg/hr vs average");

        // The two bands are added before the line series, so they come first in the dataset list.
        List<AgrChartDataset> datasets = [];

        // The last lambda is the condition for a point to take part in the band, and the two point
        // selectors read P10 and P90 with !, which assumes that condition holds.
        AddDistributionBands(
            datasets,
            orderedPoints,
            point => new AgrChartPoint(point.WorkDate.DayNumber - origin, point.P10KgsPerHourForDay!.Value),
            point => new AgrChartPoint(point.WorkDate.DayNumber - origin, point.P90KgsPerHourForDay!.Value),
            point => point.P10KgsPerHourForDay.HasValue && point.P90KgsPerHourForDay.HasValue);
        // Same pattern for the P25 to P75 band, with the inner percentiles in place of P10 and
        // P90.
        AddInterquartileBand(
            datasets,
            orderedPoints,
            point => new AgrChartPoint(point.WorkDate.DayNumber - origin, point.P25KgsPerHourForDay!.Value),
            point => new AgrChartPoint(point.WorkDate.DayNumber - origin, point.P75KgsPerHourForDay!.Value),
            point => point.P25KgsPerHourForDay.HasValue && point.P75KgsPerHourForDay.HasValue);
        // The picker series takes its label from the first kept point, which the length check
        // above guarantees exists. Its tooltip shows the day's difference from average with the
        // format +0.0;-0.0;0.0, so 2.4 prints as +2.4, -0.6 as -0.6 and zero as 0.0, all in
        // invariant culture.
        datasets.AddRange(
        [
            new AgrChartDataset(
                orderedPoints[0].EmployeeName,
                orderedPoints.Select(point => new AgrChartPoint(
                    point.WorkDate.DayNumber - origin,
                    point.KgsPerHour,
                    point.EmployeeName,
                    $"{point.WorkDate:dd MMM}, {point.KgsPerHour.ToString("0.00", System.Globalization.CultureInfo.InvariantCulture)} kg/hr, {point.VsAverageForDayPointsPerHour!.Value.ToString("+0.0;-0.0;0.0", System.Globalization.CultureInfo.InvariantCulture)} pts")).ToArray(),
                "rgb(37, 99, 235)",
                "rgba(37, 99, 235, 0.18)",
                true,
                0.18m,
                0.0m,
                2.5m),
            new AgrChartDataset(
                "Group average",
                orderedPoints.Select(point => new AgrChartPoint(
                    point.WorkDate.DayNumber - origin,
                    point.GroupAverageForDayKgsPerHour!.Value,
                    "Group average",
                    $"{point.WorkDate:dd MMM} group average, {point.GroupAverageForDayKgsPerHour!.Value.ToString("0.00", System.Globalization.CultureInfo.InvariantCulture)} kg/hr")).ToArray(),
                "rgba(22, 50, 46, 0.72)",
                "rgba(22, 50, 46, 0.08)",
                true,
                0,
                0,
                1.4m),
            new AgrChartDataset(
                "P25",
                orderedPoints.Where(point => point.P25KgsPerHourForDay.HasValue).Select(point => new AgrChartPoint(
                    point.WorkDate.DayNumber - origin,
                    point.P25KgsPerHourForDay!.Value,
                    "P25",
                    $"{point.WorkDate:dd MMM} P25, {point.P25KgsPerHourForDay!.Value.ToString("0.00", System.Globalization.CultureInfo.InvariantCulture)} kg/hr")).ToArray(),
                "rgba(15, 118, 110, 0.42)",
                "rgba(15, 118, 110, 0.08)",
                true,
                0.12m,
                0.0m,
                1.2m),
            new AgrChartDataset(
                "P75",
                orderedPoints.Where(point => point.P75KgsPerHourForDay.HasValue).Select(point => new AgrChartPoint(
                    point.WorkDate.DayNumber - origin,
                    point.P75KgsPerHourForDay!.Value,
                    "P75",
                    $"{point.WorkDate:dd MMM} P75, {point.P75KgsPerHourForDay!.Value.ToString("0.00", System.Globalization.CultureInfo.InvariantCulture)} kg/hr")).ToArray(),
                "rgba(15, 118, 110, 0.58)",
                "rgba(15, 118, 110, 0.08)",
                true,
                0.12m,
                0.0m,
                1.2m),
            new AgrChartDataset(
                "Min",
                orderedPoints.Where(point => point.P10KgsPerHourForDay.HasValue).Select(point => new AgrChartPoint(
                    point.WorkDate.DayNumber - origin,
                    point.P10KgsPerHourForDay!.Value,
                    "Min",
                    $"{point.WorkDate:dd MMM} lowest attributed kg/hr, {point.P10KgsPerHourForDay!.Value.ToString("0.00", System.Globalization.CultureInfo.InvariantCulture)} kg/hr")).ToArray(),
                "rgba(107, 114, 128, 0.36)",
                "rgba(107, 114, 128, 0.06)",
                true,
                0.08m,
                0.0m,
                1.0m),
            new AgrChartDataset(
                "Max",
                orderedPoints.Where(point => point.P90KgsPerHourForDay.HasValue).Select(point => new AgrChartPoint(
                    point.WorkDate.DayNumber - origin,
                    point.P90KgsPerHourForDay!.Value,
                    "Max",
                    $"{point.WorkDate:dd MMM} highest attributed kg/hr, {point.P90KgsPerHourForDay!.Value.ToString("0.00", System.Globalization.CultureInfo.InvariantCulture)} kg/hr")).ToArray(),
                "rgba(107, 114, 128, 0.48)",
                "rgba(107, 114, 128, 0.06)",
                true,
                0.08m,
                0.0m,
                1.0m)
        ]);

        // The empty case's y-axis title is shorter than the one given here.
        return new AgrChartModel(
            "scatter",
            datasets,
            new AgrChartOptions(XTitle: "Days from range start", YTitle: "kg/hr vs group average", TooltipSuffix: "kg/hr"));
    }

    /// <summary>
    /// Puts each ranked picker at x = trend slope (0 when the slope is null) and y = average kg/hr,
    /// with one dataset per classification; an empty rankings list yields a model with no datasets
    /// rather than EmptyChart.
    /// </summary>
    private AgrChartModel BuildQuadrantChart()
    {
        // Known classifications get fixed colours; any other classification value falls back to
        // the grey used for Needs more data.
        Dictionary<string, (string Border, string Background)> colors = new()
        {
            ["High performer"] = ("rgb(22, 163, 74)", "rgba(22, 163, 74, 0.22)"),
            ["Improving"] = ("rgb(37, 99, 235)", "rgba(37, 99, 235, 0.22)"),
            ["Coasting"] = ("rgb(217, 119, 6)", "rgba(217, 119, 6, 0.22)"),
            ["Declining"] = ("rgb(220, 38, 38)", "rgba(220, 38, 38, 0.2)"),
            ["Needs more data"] = ("rgb(107, 114, 128)", "rgba(107, 114, 128, 0.18)")
        };

        // GroupBy keeps groups in the order their first row appears in rankings, so the dataset
        // order follows the ranking order.
        AgrChartDataset[] datasets = rankings
            .GroupBy(row => row.Classification)
            .Select(group =>
            {
                var color = colors.TryGetValue(group.Key, out var value)
                    ? value
                    : (Border: "rgb(107, 114, 128)", Background: "rgba(107, 114, 128, 0.18)");
                return new AgrChartDataset(
                    group.Key,
                    group.Select(row => new AgrChartPoint(
                        row.TrendSlope ?? 0,
                        row.AverageKgsPerHour,
                        row.EmployeeName,
                        $"{row.SessionCount} sessions, {FormatDecimal(row.RecentAverageKgsPerHour)} recent kg/hr")).ToArray(),
                    color.Border,
                    color.Background,
                    false,
                    0.25m,
                    5,
                    1.5m);
            })
            .ToArray();

        return new AgrChartModel(
            "scatter",
            datasets,
            new AgrChartOptions(
                XTitle: "Trend, kg/hr per day",
                YTitle: "Average kg/hr",
                TooltipSuffix: "kg/hr"));
    }

    /// <summary>
    /// Plots each selected session's score by day, with a flat reference series at 100 on the same
    /// x values, matching the axis title that sets expected to 100.
    /// </summary>
    private AgrChartModel BuildScoreSessionChart()
    {
        var sessions = SelectedScoreSessions;
        if (sessions.Count == 0) return EmptyChart("Session", "score");

        // The origin is the earliest session's day, so the first session always sits at x = 0 even
        // if the range itself started earlier.
        var origin = sessions.Min(point => point.WorkDate.DayNumber);

        return new AgrChartModel(
            "scatter",
            [
                new AgrChartDataset(
                    "Session score",
                    sessions.Select(point => new AgrChartPoint(
                        point.WorkDate.DayNumber - origin,
                        point.SessionScore,
                        $"{point.WorkDate:dd MMM}",
                        string.Concat(FormatDecimal(point.KgsPerHour), " kg/hr, ", FormatDecimal(point.HoursWorked), " hrs"))).ToArray(),
                    "rgb(37, 99, 235)",
                    "rgba(37, 99, 235, 0.2)",
                    true,
                    0.16m,
                    3,
                    2.2m),
                new AgrChartDataset(
                    "Expected",
                    sessions.Select(point => new AgrChartPoint(
                        point.WorkDate.DayNumber - origin,
                        100m,
                        $"{point.WorkDate:dd MMM}",
                        "regression expected")).ToArray(),
                    "rgba(22, 50, 46, 0.58)",
                    "rgba(22, 50, 46, 0.08)",
                    true,
                    0,
                    0,
                    1.4m)
            ],
            new AgrChartOptions(
                XTitle: "Days from range start",
                YTitle: "Score, expected = 100",
                TooltipSuffix: "score"));
    }

    /// <summary>
    /// Plots hourly scores against the hour of day, so readings from the same hour on different
    /// days share one x value; the point label shows the full HH:mm in invariant culture.
    /// </summary>
    private AgrChartModel BuildScoreHourlyChart()
    {
        IReadOnlyList<PickerScoreHourlyPoint> points = SelectedHourlyScorePoints;
        // With no hourly points the empty chart is returned before either series is built.
        if (points.Count == 0) return EmptyChart("Hour", "score");

        return new AgrChartModel(
            "scatter",
            [
                new AgrChartDataset(
                    "Hourly score",
                    points.Select(point => new AgrChartPoint(
                        point.RecordedHour.Hour,
                        point.HourScore,
                        point.RecordedHour.ToString("HH:mm", System.Globalization.CultureInfo.InvariantCulture),
                        string.Concat(FormatDecimal(point.KgsPerHour), " kg/hr, ", FormatDecimal(point.Kgs), " kg"))).ToArray(),
                    "rgb(15, 118, 110)",
                    "rgba(15, 118, 110, 0.2)",
                    true,
                    0.2m,
                    3,
                    2.2m),
                new AgrChartDataset(
                    "Expected",
                    points.Select(point => new AgrChartPoint(
                        point.RecordedHour.Hour,
                        100m,
                        point.RecordedHour.ToString("HH:mm", System.Globalization.CultureInfo.InvariantCulture),
                        "regression expected")).ToArray(),
                    "rgba(22, 50, 46, 0.58)",
                    "rgba(22, 50, 46, 0.08)",
                    true,
                    0,
                    0,
                    1.4m)
            ],
            new AgrChartOptions(
                XTitle: "Hour of day",
                YTitle: "Hourly score",
                TooltipSuffix: "score"));
    }

    /// <summary>
    /// Charts kg per day for each unit, detail and rubbish combination as its own series, with the
    /// earliest point's day as x = 0 and the Stacked option set.
    /// </summary>
    private AgrChartModel BuildUnitDetailTrendChart()
    {
        UnitDetailTrendPoint[] orderedPoints = SelectedUnitDetailPoints.OrderBy(point => point.WorkDate).ToArray();
        // The empty check comes before Min, which would otherwise throw on an empty sequence.
        if (orderedPoints.Length == 0) return EmptyChart("Days from range start", "kg");

        var origin = orderedPoints.Min(point => point.WorkDate.DayNumber);
        // Groups use an anonymous-type key, so two points fall in the same group only when unit
        // name, detail and rubbish flag all match. In the all-details view only the 12 groups with
        // the largest total kg are kept, heaviest first; otherwise every group is shown.
        var groups = selectedUnitDetailKey == AllUnitDetailsKey
            ? orderedPoints.GroupBy(point => new { point.UnitName, point.UnitDetail, point.IsRubbish })
                .OrderByDescending(group => group.Sum(point => point.Kgs))
                .Take(12)
                .ToArray()
            : orderedPoints.GroupBy(point => new { point.UnitName, point.UnitDetail, point.IsRubbish }).ToArray();

        (string Border, string Background)[] palette =
        [
            ("rgb(37, 99, 235)", "rgba(37, 99, 235, 0.2)"),
            ("rgb(15, 118, 110)", "rgba(15, 118, 110, 0.2)"),
            ("rgb(217, 119, 6)", "rgba(217, 119, 6, 0.2)"),
            ("rgb(220, 38, 38)", "rgba(220, 38, 38, 0.18)"),
            ("rgb(124, 58, 237)", "rgba(124, 58, 237, 0.18)"),
            ("rgb(22, 163, 74)", "rgba(22, 163, 74, 0.18)")
        ];

        AgrChartDataset[] datasets = groups
            .Select((group, index) =>
            {
                // The palette has six entries and wraps by index, so the seventh group reuses the
                // first colour and, with 12 groups, every colour appears twice.
                var color = palette[index % palette.Length];
                var label = FormatUnitDetailName(group.Key.UnitName, group.Key.UnitDetail);
                // The suffix keeps rubbish and non-rubbish series for the same unit and detail
                // apart in the legend, since they share a formatted name.
                if (group.Key.IsRubbish) label += " rubbish";
                // Each series is re-sorted by date, and the last two numbers are smaller in the
                // all-details view, where up to 12 series overlap.
                return new AgrChartDataset(
                    label,
                    group.OrderBy(point => point.WorkDate).Select(point => new AgrChartPoint(
                        point.WorkDate.DayNumber - origin,
                        point.Kgs,
                        $"{point.WorkDate:dd MMM}",
                        string.Concat(FormatDecimal(point.Kgs), " kg, ", point.RecordCount.ToString(System.Globalization.CultureInfo.InvariantCulture), " events"))).ToArray(),
                    color.Border,
                    color.Background,
                    true,
                    0.16m,
                    selectedUnitDetailKey == AllUnitDetailsKey ? 1.5m : 3,
                    selectedUnitDetailKey == AllUnitDetailsKey ? 1.8m : 2.4m);
            })
            .ToArray();

        return new AgrChartModel(
            "scatter",
            datasets,
            new AgrChartOptions(
                XTitle: "Days from range start",
                YTitle: "kg",
                TooltipSuffix: "kg",
                Stacked: true));
    }

    /// <summary>
    /// Returns the snapshot's own point list when every detail is selected; otherwise builds a new
    /// array of the points whose computed key, including the rubbish flag, equals the selected key,
    /// which is empty when nothing matches.
    /// </summary>
    private IReadOnlyList<UnitDetailTrendPoint> GetSelectedUnitDetailPoints()
    {
        if (selectedUnitDetailKey == AllUnitDetailsKey) return unitDetailSnapshot.Points;

        return unitDetailSnapshot.Points
            .Where(point => UnitDetailKey(point.UnitName, point.UnitDetail, point.IsRubbish) == selectedUnitDetailKey)
            .ToArray();
    }
}
#pragma warning restore BL0013
