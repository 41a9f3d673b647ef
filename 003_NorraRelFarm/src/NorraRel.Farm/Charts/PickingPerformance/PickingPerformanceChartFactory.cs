/*
 * Turns picker performance events into chart points, then into a chart model or a Plotly heatmap
 * serialized to JSON. BuildPoints comes first: it drops events with no hours worked, orders them,
 * and sets MinutesFromStart from the earliest event across all pickers, which every chart mode and
 * the heatmap use as the x value. BuildChartModel picks a private builder by mode; each builder
 * groups, smooths or buckets the points and wraps the datasets in a scatter or bubble model. The
 * heatmap counts events in a grid of minute and rate bands and returns data, layout and config as
 * three JSON strings. The class holds no mutable state, only constants and one shared serializer
 * options instance.
 */
using System.Text.Json;
using Yummy.Picking;

namespace NorraRel.Farm.Charts.PickingPerformance;

/// <summary>
/// Builds picker performance chart models and Plotly figures.
/// </summary>
public sealed class PickingPerformanceChartFactory
{
    /// <summary>
    /// Window size handed to PickingPerformanceAnalytics.MovingAverage for the moving-average mode.
    /// </summary>
    private const int MovingAverageWindowSize = 3;
    /// <summary>
    /// The bubble chart starts at 10 divisions per axis and steps down to 3 until it has at most 20
    /// buckets. The heatmap also passes the value 10 as its minute-bucket fallback.
    /// </summary>
    private const int MaxDensityBucketDivisions = 10;
    private const int MinDensityBucketDivisions = 3;
    private const int TargetMaxDensityBubbles = 20;

    /// <summary>
    /// Web defaults camel-case object property names, but dictionary keys are written as given, so
    /// Plotly keys such as paper_bgcolor keep their exact spelling.
    /// </summary>
    private static readonly JsonSerializerOptions JsonOptions = new(JsonSerializerDefaults.Web);

    /// <summary>
    /// Projects picker events into comparable x/y chart points.
    /// </summary>
    public IReadOnlyList<PickerPerformancePoint> BuildPoints(IEnumerable<PerfPicker> pickers)
    {
        var points = new List<PickerPerformancePoint>();
        foreach (var picker in pickers)
        {
            // Calling ToArray inside the try forces the event query to run there, so a failure
            // during enumeration is also caught.
            IReadOnlyList<PickEventPerformance> events;
            try
            {
                events = picker.GetPerformanceEvents()
                    .Where(item => item.HoursWorked > 0)
                    .OrderBy(item => item.RecordedAt)
                    .ToArray();
            }
            catch
            {
                // A picker whose events cannot be read is skipped, so the other pickers are still
                // charted.
                continue;
            }

            // MinutesFromStart keeps its default of 0 here; it is set below, once the earliest
            // event is known.
            points.AddRange(events.Select(item => new PickerPerformancePoint(
                picker.EmployeeId,
                picker.EmployeeName,
                item.RecordedAt,
                item.KgsPicked,
                item.KgsPerHour)));
        }

        // Returning early keeps Min from running on an empty sequence, which would throw.
        if (points.Count == 0)
        {
            return points;
        }

        // The origin is shared by all pickers so their x values line up. For example, a first
        // event at 08:00 and a point at 09:30 gives 90 minutes.
        var firstEvent = points.Min(point => point.RecordedAt);
        return points
            .Select(point => point with { MinutesFromStart = (decimal)(point.RecordedAt - firstEvent).TotalMinutes })
            .ToArray();
    }

    /// <summary>
    /// Builds an `AgrChart` model for simple picker performance chart modes.
    /// </summary>
    public NorraRel.Components.Charts.AgrChartModel BuildChartModel(
        IReadOnlyList<PickerPerformancePoint> points,
        PickerChartMode chartMode,
        PerfPicker? selectedPicker)
    {
        // SelectedLine with no selected picker falls through to the unhighlighted all-lines chart,
        // the same as AllLines.
        return chartMode switch
        {
            PickerChartMode.PointCloud => BuildPointCloudChart(points),
            PickerChartMode.DensityBubbles => BuildDensityBubbleChart(points),
            PickerChartMode.MovingAverage => BuildMovingAverageChart(points, selectedPicker),
            PickerChartMode.HighlightSelected => BuildAllLinesChart(points, selectedPicker, highlightSelected: true),
            PickerChartMode.SelectedLine when selectedPicker is not null => BuildSelectedLineChart(points, selectedPicker),
            _ => BuildAllLinesChart(points, selectedPicker, highlightSelected: false),
        };
    }

    /// <summary>
    /// Builds a Plotly heatmap figure from chartable picker events.
    /// </summary>
    public NorraRel.Components.Charts.AgrPlotlyFigure BuildSessionPerformanceHeatmap(IReadOnlyList<PickerPerformancePoint> points)
    {
        // Only positive rates are counted, so zero-rate events never appear in the grid.
        var heatmapPoints = points
            .Where(point => point.KgsPerHour > 0)
            .ToArray();
        if (heatmapPoints.Length == 0)
        {
            return EmptyHeatmap();
        }

        var maxMinute = heatmapPoints.Max(point => point.MinutesFromStart);
        var maxRate = heatmapPoints.Max(point => point.KgsPerHour);
        // The minute axis is split into 12 bands, with a 10-minute band when maxMinute is 0. The
        // rate axis uses 8 bands, or 25 when the top rate is 0. For example, maxMinute 120 gives
        // 10-minute bands.
        var minuteBucket = BucketSize(maxMinute, 12, MaxDensityBucketDivisions);
        var rateBucket = BucketSize(maxRate, 8, 25);
        // Starts include the maximum itself, so 120 with a 10-minute band yields 13 starts (0 to
        // 120) and the largest value falls into the last band.
        var minuteStarts = BuildStarts(0, maxMinute, minuteBucket);
        var rateStarts = BuildStarts(0, maxRate, rateBucket);
        // Rows are rate bands and columns are minute bands, matching Plotly's z[y][x] layout.
        // Bands are half-open, so a value on a boundary is counted in the higher band.
        var counts = rateStarts
            .Select(rateStart => minuteStarts
                .Select(minuteStart => heatmapPoints.Count(point =>
                    point.MinutesFromStart >= minuteStart &&
                    point.MinutesFromStart < minuteStart + minuteBucket &&
                    point.KgsPerHour >= rateStart &&
                    point.KgsPerHour < rateStart + rateBucket))
                .ToArray())
            .ToArray();
        // Labels such as "0-10" are rounded to whole numbers.
        var xLabels = minuteStarts
            .Select(start => $"{start:0}-{start + minuteBucket:0}")
            .ToArray();
        var yLabels = rateStarts
            .Select(start => $"{start:0}-{start + rateBucket:0}")
            .ToArray();
        var heatmapData = new Dictionary<string, object?>
        {
            ["type"] = "heatmap",
            ["x"] = xLabels,
            ["y"] = yLabels,
            ["z"] = counts,
            ["colorscale"] = "Viridis",
            ["hovertemplate"] = "%{z} events<br>%{x} minutes<br>%{y} kg/hr<extra></extra>",
            ["colorbar"] = new Dictionary<string, object?> { ["title"] = "Events" },
        };
        // The contour trace reuses the same counts to draw white outline lines over the heatmap.
        // Its hover is switched off so only the heatmap tooltip shows.
        var overlayData = new Dictionary<string, object?>
        {
            ["type"] = "contour",
            ["x"] = xLabels,
            ["y"] = yLabels,
            ["z"] = counts,
            ["showscale"] = false,
            ["hoverinfo"] = "skip",
            ["contours"] = new Dictionary<string, object?>
            {
                ["coloring"] = "lines",
            },
            ["line"] = new Dictionary<string, object?>
            {
                ["color"] = "rgba(255,255,255,0.58)",
                ["width"] = 1,
            },
        };

        return new NorraRel.Components.Charts.AgrPlotlyFigure(
            ToJson(new[] { heatmapData, overlayData }),
            ToJson(new Dictionary<string, object?>
            {
                ["title"] = "Session performance heatmap",
                ["margin"] = new Dictionary<string, object?> { ["l"] = 72, ["r"] = 28, ["t"] = 48, ["b"] = 58 },
                ["xaxis"] = new Dictionary<string, object?> { ["title"] = "Minutes from first pick event" },
                ["yaxis"] = new Dictionary<string, object?> { ["title"] = "kg/hr band" },
                ["paper_bgcolor"] = "rgba(0,0,0,0)",
                ["plot_bgcolor"] = "rgba(0,0,0,0)",
            }),
            ToJson(DefaultPlotlyConfig));
    }

    private static NorraRel.Components.Charts.AgrChartModel BuildAllLinesChart(
        IReadOnlyList<PickerPerformancePoint> points,
        PerfPicker? selectedPicker,
        bool highlightSelected)
    {
        // Groups are ordered by name, and that position picks the colour, so a picker's colour
        // depends on its alphabetical rank among the pickers present.
        var datasets = points
            .GroupBy(point => new { point.EmployeeId, point.EmployeeName })
            .OrderBy(group => group.Key.EmployeeName)
            .Select((group, index) =>
            {
                // With no selected picker, no group counts as selected.
                var isSelected = selectedPicker?.EmployeeId == group.Key.EmployeeId;
                // When highlighting, every picker except the selected one is faded to alpha 0.18.
                // Without highlighting, all pickers use 0.9.
                var baseColor = PickerColor(index, highlightSelected && !isSelected ? 0.18m : 0.9m);
                var pointSize = highlightSelected && isSelected ? 4m : 1.5m;
                var strokeWidth = highlightSelected && isSelected ? 3m : 1.3m;
                return new NorraRel.Components.Charts.AgrChartDataset(
                    group.Key.EmployeeName,
                    group.OrderBy(point => point.RecordedAt).Select(ToAgrPoint).ToArray(),
                    baseColor,
                    baseColor,
                    true,
                    0.12m,
                    pointSize,
                    strokeWidth);
            })
            .ToArray();

        return BuildScatter(datasets, showLegend: false);
    }

    private static NorraRel.Components.Charts.AgrChartModel BuildSelectedLineChart(
        IReadOnlyList<PickerPerformancePoint> points,
        PerfPicker selectedPicker)
    {
        // Points are matched by id only; the dataset name comes from selectedPicker, not from the
        // points.
        var selectedPoints = points
            .Where(point => point.EmployeeId == selectedPicker.EmployeeId)
            .OrderBy(point => point.RecordedAt)
            .Select(ToAgrPoint)
            .ToArray();

        return BuildScatter(
            [
                new NorraRel.Components.Charts.AgrChartDataset(
                    selectedPicker.EmployeeName,
                    selectedPoints,
                    "rgb(37, 99, 235)",
                    "rgba(37, 99, 235, 0.25)",
                    true,
                    0.12m,
                    4m,
                    3m),
            ],
            showLegend: false);
    }

    private static NorraRel.Components.Charts.AgrChartModel BuildPointCloudChart(
        IReadOnlyList<PickerPerformancePoint> points)
    {
        // All pickers' events go into one dataset in their incoming order.
        return BuildScatter(
        [
            new NorraRel.Components.Charts.AgrChartDataset(
                "Picker events",
                points.Select(ToAgrPoint).ToArray(),
                "rgba(37, 99, 235, 0.7)",
                "rgba(37, 99, 235, 0.22)",
                false,
                0.25m,
                3m,
                2m),
        ],
        showLegend: false);
    }

    private static NorraRel.Components.Charts.AgrChartModel BuildMovingAverageChart(
        IReadOnlyList<PickerPerformancePoint> points,
        PerfPicker? selectedPicker)
    {
        // The selected picker is emphasized only when one is given; otherwise the smoothed lines
        // all look alike.
        return BuildAllLinesChart(
            PickingPerformanceAnalytics.MovingAverage(points, MovingAverageWindowSize),
            selectedPicker,
            highlightSelected: selectedPicker is not null);
    }

    private static NorraRel.Components.Charts.AgrChartModel BuildDensityBubbleChart(
        IReadOnlyList<PickerPerformancePoint> points)
    {
        // Positive rates only, as in the heatmap.
        var chartablePoints = points.Where(point => point.KgsPerHour > 0).ToArray();
        if (chartablePoints.Length == 0)
        {
            return BuildBubbleChart(Array.Empty<NorraRel.Components.Charts.AgrChartPoint>(), "Minutes from first event", "kg/hr");
        }

        var minMinute = chartablePoints.Min(point => point.MinutesFromStart);
        var maxMinute = chartablePoints.Max(point => point.MinutesFromStart);
        var minRate = chartablePoints.Min(point => point.KgsPerHour);
        var maxRate = chartablePoints.Max(point => point.KgsPerHour);
        // These starting values are always replaced, because the loop runs at least once.
        var buckets = Array.Empty<DensityBucket>();
        var minuteBucket = 5m;
        var rateBucket = 5m;
        // Tries the finest grid first and widens the cells until the bubble count fits the target.
        for (var divisions = MaxDensityBucketDivisions; divisions >= MinDensityBucketDivisions; divisions--)
        {
            // Sizes come from the spread between min and max, not from zero. When the spread is
            // zero, a size of 5 is used.
            minuteBucket = BucketSize(maxMinute - minMinute, divisions, 5);
            rateBucket = BucketSize(maxRate - minRate, divisions, 5);
            buckets = BuildDensityBuckets(chartablePoints, minMinute, minRate, minuteBucket, rateBucket);
            // At 3 divisions the loop stops even if more than 20 buckets remain.
            if (buckets.Length <= TargetMaxDensityBubbles || divisions == MinDensityBucketDivisions)
            {
                break;
            }
        }

        var maxBucketCount = buckets.Length == 0 ? 1 : buckets.Max(bucket => bucket.Count);
        // Each bubble sits at the centre of its cell, and the detail text gives the cell's range
        // on both axes.
        return BuildBubbleChart(
            buckets.Select(bucket => new NorraRel.Components.Charts.AgrChartPoint(
                X: bucket.X + (minuteBucket / 2m),
                Y: bucket.Y + (rateBucket / 2m),
                Label: $"{bucket.Count} events",
                Detail: $"{bucket.X:0.##}-{bucket.X + minuteBucket:0.##} min, {bucket.Y:0.##}-{bucket.Y + rateBucket:0.##} kg/hr",
                Radius: BubbleRadius(bucket.Count, maxBucketCount))).ToArray(),
            $"Minutes from first event, {minuteBucket:0.##} min buckets",
            $"kg/hr, {rateBucket:0.##} kg buckets");
    }

    private static NorraRel.Components.Charts.AgrChartModel BuildBubbleChart(
        IReadOnlyList<NorraRel.Components.Charts.AgrChartPoint> points,
        string xTitle,
        string yTitle)
    {
        return new NorraRel.Components.Charts.AgrChartModel(
            "bubble",
            new[]
            {
                new NorraRel.Components.Charts.AgrChartDataset(
                    "Event density",
                    points,
                    "rgba(217, 119, 6, 0.75)",
                    "rgba(217, 119, 6, 0.28)",
                    false,
                    0.25m,
                    4m,
                    2m),
            },
            new NorraRel.Components.Charts.AgrChartOptions(
                Title: null,
                XTitle: xTitle,
                YTitle: yTitle,
                EmptyMessage: null,
                BeginYAtZero: true,
                ShowLegend: false));
    }

    /// <summary>
    /// For example, range 120 over 12 buckets gives 10. The 0.01 floor keeps the size positive,
    /// which the start-building loop needs in order to finish.
    /// </summary>
    private static decimal BucketSize(decimal range, int bucketCount, decimal fallback)
    {
        if (range <= 0 || bucketCount <= 0)
        {
            return fallback;
        }

        return Math.Max(range / bucketCount, 0.01m);
    }

    private static decimal[] BuildStarts(decimal min, decimal max, decimal bucketSize)
    {
        var starts = new List<decimal>();
        // When max is not above min, the range is widened by one bucket. So min 0, max 0 and a
        // bucket of 10 gives the starts 0 and 10.
        var safeMax = max <= min ? min + bucketSize : max;
        for (var value = min; value <= safeMax; value += bucketSize)
        {
            starts.Add(value);
        }

        return starts.ToArray();
    }

    private static DensityBucket[] BuildDensityBuckets(
        IReadOnlyList<PickerPerformancePoint> points,
        decimal minMinute,
        decimal minRate,
        decimal minuteBucket,
        decimal rateBucket)
    {
        // The origin is the nearest multiple of the bucket size at or below the minimum. For
        // example, minMinute 7 with 5-minute cells gives origin 5, and a point at 13 lands in the
        // cell starting at 10.
        var minuteOrigin = Math.Floor(minMinute / minuteBucket) * minuteBucket;
        var rateOrigin = Math.Floor(minRate / rateBucket) * rateBucket;
        return points
            .Select(point => new
            {
                X = (Math.Floor((point.MinutesFromStart - minuteOrigin) / minuteBucket) * minuteBucket) + minuteOrigin,
                Y = (Math.Floor((point.KgsPerHour - rateOrigin) / rateBucket) * rateBucket) + rateOrigin,
            })
            .GroupBy(point => new { point.X, point.Y })
            .Select(group => new DensityBucket(group.Key.X, group.Key.Y, group.Count()))
            .ToArray();
    }

    private static decimal BubbleRadius(int count, int maxCount)
    {
        // When the largest bucket holds 1 event or fewer, every bubble gets a fixed radius of 8,
        // which also avoids dividing by zero.
        if (maxCount <= 1)
        {
            return 8m;
        }

        // Radius grows linearly from 6 at one event to 24 at the largest count. For example, count
        // 3 with a maximum of 5 gives a ratio of 0.5 and a radius of 15.
        var ratio = (decimal)(count - 1) / (maxCount - 1);
        return 6m + (ratio * 18m);
    }

    /// <summary>
    /// X and Y are the lower-left corner of a density cell, and Count is the number of events
    /// inside it.
    /// </summary>
    private sealed record DensityBucket(decimal X, decimal Y, int Count);

    private static NorraRel.Components.Charts.AgrChartModel BuildScatter(
        IReadOnlyList<NorraRel.Components.Charts.AgrChartDataset> datasets,
        bool showLegend)
    {
        return new NorraRel.Components.Charts.AgrChartModel(
            "scatter",
            datasets,
            new NorraRel.Components.Charts.AgrChartOptions(
                Title: null,
                XTitle: "Minutes from first event",
                YTitle: "kg/hr",
                EmptyMessage: null,
                BeginYAtZero: true,
                ShowLegend: showLegend));
    }

    /// <summary>
    /// The x value is minutes from the first event and y is kg/hr. The label adds the event time as
    /// HH:mm, and the detail shows the kilograms picked.
    /// </summary>
    private static NorraRel.Components.Charts.AgrChartPoint ToAgrPoint(PickerPerformancePoint point)
    {
        return new NorraRel.Components.Charts.AgrChartPoint(
            point.MinutesFromStart,
            point.KgsPerHour,
            $"{point.EmployeeName} {point.RecordedAt:HH:mm}",
            $"{FormatDecimal(point.KgsPicked)} kg");
    }

    private static string PickerColor(int index, decimal alpha)
    {
        // Hues step by 47 degrees. Because 47 and 360 share no factor, 360 pickers get distinct
        // hues before any repeats; index 8, for example, wraps to 16.
        var hue = (index * 47) % 360;
        return $"hsla({hue}, 72%, 45%, {alpha:0.##})";
    }

    private static string FormatDecimal(decimal? value)
    {
        // A null value gives an empty string, and up to two decimals are shown.
        return value?.ToString("0.##") ?? string.Empty;
    }

    private static NorraRel.Components.Charts.AgrPlotlyFigure EmptyHeatmap()
    {
        // Returns no traces and a centred "No chartable events" note, so the heatmap shows a
        // message instead of empty axes.
        return new NorraRel.Components.Charts.AgrPlotlyFigure(
            ToJson(Array.Empty<object>()),
            ToJson(new Dictionary<string, object?>
            {
                ["title"] = "Session performance heatmap",
                ["annotations"] = new[]
                {
                    new Dictionary<string, object?>
                    {
                        ["text"] = "No chartable events",
                        ["xref"] = "paper",
                        ["yref"] = "paper",
                        ["x"] = 0.5,
                        ["y"] = 0.5,
                        ["showarrow"] = false,
                    },
                },
                ["paper_bgcolor"] = "rgba(0,0,0,0)",
                ["plot_bgcolor"] = "rgba(0,0,0,0)",
            }),
            ToJson(DefaultPlotlyConfig));
    }

    /// <summary>
    /// Builds a new dictionary on each access, so changing one figure's config cannot affect
    /// another.
    /// </summary>
    private static Dictionary<string, object?> DefaultPlotlyConfig => new()
    {
        ["responsive"] = true,
        ["displaylogo"] = false,
    };

    private static string ToJson(object value)
    {
        return JsonSerializer.Serialize(value, JsonOptions);
    }
}
