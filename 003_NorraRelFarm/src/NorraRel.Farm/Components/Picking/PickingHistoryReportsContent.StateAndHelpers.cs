/*
 * Holds the state and helper methods for the picking history reports component: the loaded report
 * data, the date range choices built from the season start month, the chart point conversions and
 * the export formatting. Trend points drive the sparklines and the visible data range, while the
 * range options and the selected range key decide which period is reported. Exports are turned
 * into xlsx bytes and handed to a browser script as base64. When the organisation changes, the
 * handler reloads the report context before it rebuilds the range options and reloads the reports.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.Extensions.Logging;
using Microsoft.JSInterop;
using NorraRel.Components.Charts;
using NorraRel.Dashboard.Components;
using NorraRel.Farm.Contracts;
using NorraRel.Farm.Services;
using NorraRel.Services;
using System.Globalization;
using Yummy.Types;

namespace NorraRel.Farm.Components.Picking;

public partial class PickingHistoryReportsContent : ComponentBase, IDisposable
{
    [Inject] private ILogger<PickingHistoryReportsContent> Logger { get; set; } = default!;
    [Inject] private IJSRuntime JS { get; set; } = default!;
    /// <summary>
    /// Dispose detaches HandleOrganisationChanged from this service's Changed event.
    /// </summary>
    [Inject] private OrganisationSelectionState OrganisationSelection { get; set; } = default!;
    [Inject] private IFarmReportContextQuery ReportContextQuery { get; set; } = default!;
    [Inject] private IPickingHistoryCache HistoryCache { get; set; } = default!;

    private FarmReportContext reportContext = FarmReportContext.Default;
    /// <summary>
    /// The field initializer builds ranges from the default season start month, so the options are
    /// usable before any context has loaded.
    /// </summary>
    private IReadOnlyList<HistoryRangeOption> rangeOptions = BuildRangeOptions(FarmReportContext.Default.SeasonStartMonth);
    /// <summary>
    /// Matches the key of the first option that BuildRangeOptions returns.
    /// </summary>
    private string selectedRangeKey = "current-season";
    private IReadOnlyList<PickerRankingRow> rankings = [];
    private IReadOnlyList<PickerTrendPoint> trends = [];
    private IReadOnlyList<SeasonComparisonRow> comparisonRows = [];
    private UnitDetailTrendSnapshot unitDetailSnapshot = UnitDetailTrendSnapshot.Empty;
    private PickerScoreSnapshot scoreSnapshot = PickerScoreSnapshot.Empty;
    private IReadOnlyList<PickerScoreRow> filteredScoreRows = [];
    private IReadOnlyList<PickerScoreSessionPoint> selectedScoreSessions = [];
    private IReadOnlyList<PickerScoreHourlyPoint> selectedHourlyScorePoints = [];
    private static readonly IReadOnlyList<string> ReportViews = ["Overview", "Picker Performance", "Improvement", "Picker Scores", "Unit Details", "Season Compare", "Picker Index"];
    private static readonly IReadOnlyList<string> PickerPerformanceModes = ["Raw kg/hr", "Indexed", "Vs Average", "Z-score"];
    /// <summary>
    /// Lists the same four names as PickerPerformanceModes, so every listed mode counts as enabled.
    /// </summary>
    private static readonly IReadOnlySet<string> EnabledPickerPerformanceModes = new HashSet<string>
    {
        "Raw kg/hr",
        "Indexed",
        "Vs Average",
        "Z-score"
    };
    private string selectedReportView = "Overview";
    private string selectedPickerPerformanceMode = "Raw kg/hr";
    /// <summary>
    /// UnitDetailKey always inserts separator characters, so a key it builds can never equal this
    /// value.
    /// </summary>
    private string selectedUnitDetailKey = "__all__";
    private string scoreRangeKey = string.Empty;
    private string pickerSearchTextValue = string.Empty;
    private string? regressionExportDiagnostic;

    /// <summary>
    /// Builds sparkline coordinates from one employee's trend points in date order. X is spread
    /// from 0 to 100 and y runs from 28 at the minimum kg/hr to 4 at the maximum. For example, 10,
    /// 15 and 20 kg/hr give "0,28 50,16 100,4".
    /// </summary>
    private SparklineShape SparklineFor(int employeeId)
    {
        PickerTrendPoint[] points = trends
            .Where(point => point.EmployeeId == employeeId)
            .OrderBy(point => point.WorkDate)
            .ToArray();
        // An employee with no points gets a zero count and an empty coordinate string.
        if (points.Length == 0)
        {
            return new SparklineShape(0, string.Empty);
        }

        decimal minimum = points.Min(point => point.KgsPerHour);
        decimal maximum = points.Max(point => point.KgsPerHour);
        // A flat series has a range of zero, so 1 is used instead; every y then comes out as 28.
        decimal range = maximum - minimum <= 0 ? 1 : maximum - minimum;
        List<string> coordinates = [];
        for (int index = 0; index < points.Length; index++)
        {
            // A single point is placed in the middle rather than dividing by zero.
            decimal x = points.Length == 1 ? 50 : index / (decimal)(points.Length - 1) * 100;
            decimal y = 28 - ((points[index].KgsPerHour - minimum) / range * 24);
            // Invariant culture keeps the decimal point a dot, so a culture's comma cannot merge
            // into the comma between x and y.
            coordinates.Add(string.Create(CultureInfo.InvariantCulture, $"{Math.Round(x, 2)},{Math.Round(y, 2)}"));
        }

        return new SparklineShape(points.Length, string.Join(" ", coordinates));
    }

    private static void AddDistributionBands(
        List<AgrChartDataset> datasets,
        IReadOnlyList<PickerTrendPoint> points,
        Func<PickerTrendPoint, AgrChartPoint> lowPointFactory,
        Func<PickerTrendPoint, AgrChartPoint> highPointFactory,
        Func<PickerTrendPoint, bool> canUsePoint)
    {
        // Draws the grey min-max band, with the caller deciding which points qualify and which
        // values form its edges.
        AddFilledBand(datasets, points, lowPointFactory, highPointFactory, canUsePoint, "Min-max band", "rgba(107, 114, 128, 0.06)", "rgba(107, 114, 128, 0.18)");
    }

    private static void AddInterquartileBand(
        List<AgrChartDataset> datasets,
        IReadOnlyList<PickerTrendPoint> points,
        Func<PickerTrendPoint, AgrChartPoint> lowPointFactory,
        Func<PickerTrendPoint, AgrChartPoint> highPointFactory,
        Func<PickerTrendPoint, bool> canUsePoint)
    {
        // Same as the min-max band but labelled P25-P75 and drawn in teal.
        AddFilledBand(datasets, points, lowPointFactory, highPointFactory, canUsePoint, "P25-P75 band", "rgba(15, 118, 110, 0.08)", "rgba(15, 118, 110, 0.2)");
    }

    private static void AddFilledBand(
        List<AgrChartDataset> datasets,
        IReadOnlyList<PickerTrendPoint> points,
        Func<PickerTrendPoint, AgrChartPoint> lowPointFactory,
        Func<PickerTrendPoint, AgrChartPoint> highPointFactory,
        Func<PickerTrendPoint, bool> canUsePoint,
        string label,
        string backgroundColor,
        string borderColor)
    {
        // The floor and the band are both built from this one filtered, date-ordered array, so
        // their entries line up one-to-one.
        PickerTrendPoint[] bandPoints = points
            .Where(canUsePoint)
            .OrderBy(point => point.WorkDate)
            .ToArray();
        // When no points qualify, neither the floor nor the band is added.
        if (bandPoints.Length == 0)
        {
            return;
        }

        // The floor dataset has a transparent border and fill and takes its values from the low
        // factory.
        datasets.Add(new AgrChartDataset(
            $"{label} floor",
            [.. bandPoints.Select(lowPointFactory)],
            "rgba(0, 0, 0, 0)",
            "rgba(0, 0, 0, 0)",
            true,
            0.08m,
            0,
            0,
            null,
            null,
            true));
        // The visible band follows its floor directly and takes its values from the high factory.
        datasets.Add(new AgrChartDataset(
            label,
            [.. bandPoints.Select(highPointFactory)],
            borderColor,
            backgroundColor,
            true,
            0.08m,
            0,
            0.8m,
            null,
            "-1",
            false));
    }

    /// <summary>
    /// X is the number of days since the origin day number; a point three days after the origin
    /// gets x = 3.
    /// </summary>
    private static AgrChartPoint ToTrendPoint(PickerTrendPoint point, int origin, decimal value, string label, string detail)
    {
        return new AgrChartPoint(point.WorkDate.DayNumber - origin, value, label, detail);
    }

    private static AgrChartPoint ToIndexedPoint(PickerTrendPoint point, int origin, decimal value, string detail)
    {
        // A missing session average counts as 0, which makes the indexed value 0.
        decimal sessionAverage = point.SessionAverageKgsPerHour ?? 0;
        // Gives the value as a percentage of the session average; a value of 12 against an average
        // of 10 gives 120.
        decimal indexedValue = sessionAverage <= 0 ? 0 : value / sessionAverage * 100;
        return new AgrChartPoint(point.WorkDate.DayNumber - origin, indexedValue, $"{point.WorkDate:dd MMM}", detail);
    }

    private static AgrChartPoint ToVsAveragePoint(PickerTrendPoint point, int origin, decimal value, string detail)
    {
        decimal sessionAverage = point.SessionAverageKgsPerHour ?? 0;
        // A value of 12 against an average of 10 plots as 2; with no average the raw value is
        // plotted.
        return new AgrChartPoint(point.WorkDate.DayNumber - origin, value - sessionAverage, $"{point.WorkDate:dd MMM}", detail);
    }

    private static AgrChartPoint ToZScorePoint(PickerTrendPoint point, int origin, decimal value, string detail)
    {
        decimal sessionAverage = point.SessionAverageKgsPerHour ?? 0;
        decimal sessionStdDev = point.SessionStdDevKgsPerHour ?? 0;
        // A value of 14, an average of 10 and a standard deviation of 2 give 2. A missing or zero
        // deviation gives 0 rather than a division error.
        decimal zScore = sessionStdDev <= 0 ? 0 : (value - sessionAverage) / sessionStdDev;
        return new AgrChartPoint(point.WorkDate.DayNumber - origin, zScore, $"{point.WorkDate:dd MMM}", detail);
    }

    private static AgrChartModel EmptyChart(string xTitle, string yTitle)
    {
        // Returns a scatter chart with no datasets, keeping only the axis titles.
        return new AgrChartModel("scatter", [], new AgrChartOptions(null, xTitle, yTitle, null, false, true, true, false));
    }

    private static string UnitDetailKey(string unitName, string unitDetail, bool isRubbish)
    {
        // Joins the parts with the unit separator control character and ends with a rubbish flag.
        // Two units with the same name and detail therefore stay distinct when only the flag
        // differs.
        return $"{unitName}\u001F{unitDetail}\u001F{(isRubbish ? "1" : "0")}";
    }

    private static string FormatUnitDetailName(string unitName, string unitDetail)
    {
        // "Bin" with detail "bin" shows as "Bin", while "Bin" with detail "Large" shows as "Bin
        // Large"; a blank detail also shows just the name.
        return string.IsNullOrWhiteSpace(unitDetail) || string.Equals(unitName, unitDetail, StringComparison.OrdinalIgnoreCase)
            ? unitName
            : unitName + " " + unitDetail;
    }

    private static IReadOnlyList<HistoryRangeOption> BuildRangeOptions(int seasonStartMonth)
    {
        // Today is left out because every range ends at yesterday at the latest.
        DateOnly today = DateOnly.FromDateTime(DateTime.Today);
        DateOnly observedEnd = today.AddDays(-1);
        // The season and week are both taken from yesterday's date, so on the first day of a new
        // week the current week is the one just finished.
        YummySeason currentSeason = YummySeason.FromDate(observedEnd, seasonStartMonth);
        YummySeason previousSeason = currentSeason.GetLastSeason();
        YummyWeek currentWeek = YummyWeek.FromDate(observedEnd.ToDateTime(TimeOnly.MinValue));
        YummyWeek lastWeek = currentWeek.GetLastWeek();
        return
        [
            FromSeason("current-season", "Current Season", currentSeason, observedEnd),
            FromSeason("previous-season", "Previous Season", previousSeason, DateOnly.FromDateTime(previousSeason.EndDate)),
            FromWeek("current-week", "Current Week", currentWeek, observedEnd),
            FromWeek("last-week", "Last Week", lastWeek, DateOnly.FromDateTime(lastWeek.EndDate)),
            new("last-four-weeks", "Last 4 Weeks", DateOnly.FromDateTime(lastWeek.GetLastWeek().GetLastWeek().StartDate), observedEnd)
        ];
    }

    private static HistoryRangeOption FromSeason(string key, string label, YummySeason season, DateOnly endDate)
    {
        DateOnly startDate = DateOnly.FromDateTime(season.StartDate);
        DateOnly seasonEndDate = DateOnly.FromDateTime(season.EndDate);
        // The end date is clamped to the season's own end, so a range never runs past the season.
        DateOnly boundedEndDate = endDate < seasonEndDate ? endDate : seasonEndDate;
        return new HistoryRangeOption(key, $"{label} {season}", startDate, boundedEndDate);
    }

    private static HistoryRangeOption FromWeek(string key, string label, YummyWeek week, DateOnly endDate)
    {
        DateOnly startDate = DateOnly.FromDateTime(week.StartDate);
        DateOnly weekEndDate = DateOnly.FromDateTime(week.EndDate);
        DateOnly boundedEndDate = endDate < weekEndDate ? endDate : weekEndDate;
        // The week's text has " Week " shortened to " W" for the option label.
        return new HistoryRangeOption(key, week.ToString().Replace(" Week ", " W", StringComparison.Ordinal), startDate, boundedEndDate);
    }

    private async Task DownloadListAsync(PickingResourceList list, string fileName)
    {
        // Only the bytes are used; the diagnostic that DownloadBytesAsync returns is discarded
        // here.
        byte[] bytes = PickingResourcesXlsxExporter.Export(list);
        await DownloadBytesAsync(fileName, bytes);
    }

    private async Task<DownloadDiagnostic> DownloadBytesAsync(string fileName, byte[] bytes)
    {
        // The JS interop call is cancelled if the browser has not answered within 30 seconds.
        using var timeout = new CancellationTokenSource(TimeSpan.FromSeconds(30));
        // The bytes travel to the browser script as a base64 string, and the script's reply is
        // read into a DownloadDiagnostic.
        return await JS.InvokeAsync<DownloadDiagnostic>("NorraRelFarmPickingResources.download", timeout.Token, fileName, Convert.ToBase64String(bytes));
    }

    private async Task SetRegressionExportCheckpointAsync(string checkpoint)
    {
        regressionExportDiagnostic = checkpoint;
        Logger.LogInformation("Picker regression facts export checkpoint: {Checkpoint}", checkpoint);
        // The rerender is queued through the component's dispatcher, so this works even when it is
        // called off the render context.
        await InvokeAsync(StateHasChanged);
        // The yield lets the checkpoint render before the caller goes on with the export.
        await Task.Yield();
    }

    private static async Task<string> WriteRegressionExportDiagnosticCopyAsync(string fileName, byte[] bytes)
    {
        string directory = Path.Combine(Path.GetTempPath(), "razordemo-picker-regression-facts");
        // Creating the folder does nothing if it already exists, and a file with the same name is
        // overwritten.
        Directory.CreateDirectory(directory);
        string path = Path.Combine(directory, fileName);
        await File.WriteAllBytesAsync(path, bytes);
        return path;
    }

    private sealed record HistoryRangeOption(string Key, string Label, DateOnly StartDate, DateOnly EndDate);

    private sealed class DownloadDiagnostic
    {
        /// <summary>
        /// Keeps "unknown" when the browser reply has no method value.
        /// </summary>
        public string Method { get; set; } = "unknown";
        public int Base64Length { get; set; }
    }


    private static IReadOnlyList<string> Row(params object?[] values)
    {
        // Turns every argument into export text through FormatExportValue, in argument order.
        return [.. values.Select(FormatExportValue)];
    }

    private static PickingResourceList List(string key, string title, IReadOnlyList<string> headers, IEnumerable<IReadOnlyList<string>> rows)
    {
        return new PickingResourceList(key, title, headers, [.. rows]);
    }

    private static string FormatExportValue(object? value)
    {
        // The specific date and number cases come before the IFormattable case, so they get their
        // fixed formats; other formattable values such as integers fall through to invariant
        // formatting. For example, 1234.5m gives "1234.5" on any server culture, and null stays
        // null.
        return value switch
        {
            null => null!,
            DateOnly date => date.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture),
            DateTime dateTime => dateTime.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture),
            DateTimeOffset dateTimeOffset => dateTimeOffset.ToString("yyyy-MM-dd HH:mm:ss zzz", CultureInfo.InvariantCulture),
            decimal number => number.ToString(CultureInfo.InvariantCulture),
            double number => number.ToString(CultureInfo.InvariantCulture),
            float number => number.ToString(CultureInfo.InvariantCulture),
            IFormattable formattable => formattable.ToString(null, CultureInfo.InvariantCulture),
            _ => value.ToString()!
        };
    }

    private string FormatVisibleDataRange()
    {
        // Requires trends to be non-empty, because Min and Max throw on an empty sequence.
        DateOnly startDate = trends.Min(point => point.WorkDate);
        DateOnly endDate = trends.Max(point => point.WorkDate);
        // A single day shows with its year; a span shows the year only on its end date.
        return startDate == endDate
            ? startDate.ToString("dd MMM yyyy", CultureInfo.InvariantCulture)
            : $"{startDate:dd MMM} - {endDate:dd MMM yyyy}";
    }

    private static string FormatRange(DateOnly startDate, DateOnly endDate)
    {
        return $"{startDate:dd MMM yyyy} - {endDate:dd MMM yyyy}";
    }

    private static string FormatDecimal(decimal? value)
    {
        // Rounds to at most two decimals and drops trailing zeros, so 3.456 gives "3.46" and 2.50
        // gives "2.5"; null gives "-".
        return value?.ToString("0.##", CultureInfo.InvariantCulture) ?? "-";
    }

    private static string FormatScore(decimal? value)
    {
        // Rounds to a whole number, so 71.6 gives "72".
        return value?.ToString("0", CultureInfo.InvariantCulture) ?? "-";
    }

    private static string FormatReliability(decimal value)
    {
        // A weight of 0.85 gives "85% confidence weight".
        return $"{value * 100:0}% confidence weight";
    }

    private static string FormatSigned(decimal? value)
    {
        // Only positive values get a plus sign, so 1.5 gives "+1.5", -2 gives "-2", 0 gives "0"
        // and null gives "-".
        return value is not > 0
            ? value?.ToString("0.##", CultureInfo.InvariantCulture) ?? "-"
            : $"+{value:0.##}";
    }

    private void HandleOrganisationChanged()
    {
        // The work runs through InvokeAsync so the event can be raised from any thread; the
        // returned task is discarded.
        _ = InvokeAsync(async () =>
        {
            status = null;
            selectedEmployeeId = null;
            // The context is awaited before the range options are rebuilt, and the first option,
            // the current season, is selected again.
            await LoadReportContextAsync();
            rangeOptions = BuildRangeOptions(SeasonStartMonth);
            selectedRangeKey = rangeOptions.First().Key;
            await LoadReportsAsync();
            StateHasChanged();
        });
    }

    private async Task LoadReportContextAsync()
    {
        try
        {
            reportContext = await ReportContextQuery.GetAsync(OrganisationSelection.Current, DateOnly.FromDateTime(DateTime.Today));
        }
        catch
        {
            // Any failure falls back to the default context, so the handler still rebuilds ranges
            // and reloads reports.
            reportContext = FarmReportContext.Default;
        }
    }

    public void Dispose()
    {
        OrganisationSelection.Changed -= HandleOrganisationChanged;
    }

    private void RenderSummaryItems(RenderTreeBuilder builder)
    {
        // Blazor diffs render trees by these literal sequence numbers, so they must stay fixed and
        // in increasing order.
        builder.OpenComponent<SummaryBarItem>(65);
        builder.AddComponentParameter(66, "Label", "Range");
        builder.AddComponentParameter(67, "Value", SelectedRange.Label);
        builder.CloseComponent();
        builder.AddMarkupContent(68, "\r\n                ");
        builder.OpenComponent<SummaryBarItem>(69);
        builder.AddComponentParameter(70, "Label", "Pickers");
        builder.AddComponentParameter(71, "Value", rankings.Count.ToString(CultureInfo.InvariantCulture));
        builder.CloseComponent();
        builder.AddMarkupContent(72, "\r\n                ");
        builder.OpenComponent<SummaryBarItem>(73);
        builder.AddComponentParameter(74, "Label", "Sessions");
        // Shows "0" when no status has loaded yet.
        builder.AddComponentParameter(75, "Value", status?.CachedPerfSessions.ToString(CultureInfo.InvariantCulture) ?? "0");
        builder.CloseComponent();
        builder.AddMarkupContent(76, "\r\n                ");
        builder.OpenComponent<SummaryBarItem>(77);
        builder.AddComponentParameter(78, "Label", "Visible Points");
        builder.AddComponentParameter(79, "Value", trends.Count.ToString(CultureInfo.InvariantCulture));
        builder.CloseComponent();
    }

    private bool IsSelectedScoreRow(PickerScoreRow row)
    {
        // When no employee is selected, no row matches.
        return row.EmployeeId == selectedEmployeeId;
    }
}
