/*
 * Holds the view state, selection handlers and regression exports of the picking history reports
 * component. Derived properties resolve the selected range, picker, score session and unit detail
 * from fields loaded elsewhere, and fall back to a first or last row when nothing matches.
 * Initialization loads the report context, builds range options from the season start month,
 * subscribes to organisation changes and then loads reports. Changing the range clears the picker
 * and session selections before reloading. The two exports query the history cache for the
 * selected range, build XLSX bytes, write a diagnostic copy and trigger a browser download,
 * recording their progress in regressionExportDiagnostic.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.Logging;
using Microsoft.JSInterop;
using NorraRel.Components.Charts;
using NorraRel.Farm.Contracts;
using NorraRel.Farm.Services;
using NorraRel.Services;
using System.Globalization;

namespace NorraRel.Farm.Components.Picking;

public partial class PickingHistoryReportsContent
{
    /// <summary>
    /// Re-entry guards for the two exports: each is set when its export starts and cleared in its
    /// finally block, so a second click while one is running returns without doing anything.
    /// </summary>
    private bool isRegressionExporting;
    private bool isRegressionAnalysisExporting;

    private int SeasonStartMonth => reportContext.SeasonStartMonth;
    private IReadOnlyList<HistoryRangeOption> RangeOptions => rangeOptions;

    /// <summary>
    /// Falls back to the first option when the key matches nothing. Because First() throws on an
    /// empty list, rangeOptions must be filled (as OnInitializedAsync does) before this property is
    /// read.
    /// </summary>
    private HistoryRangeOption SelectedRange => rangeOptions.FirstOrDefault(option => option.Key == selectedRangeKey) ?? rangeOptions.First();

    private string DateRangeLabel => $"{SelectedRange.StartDate:yyyy-MM-dd} to {SelectedRange.EndDate:yyyy-MM-dd}";

    /// <summary>
    /// A null or unmatched selectedEmployeeId resolves to the first ranking, so the result is null
    /// only when rankings is empty.
    /// </summary>
    private PickerRankingRow? SelectedRanking =>
        rankings.FirstOrDefault(row => row.EmployeeId == selectedEmployeeId)
        ?? rankings.FirstOrDefault();

    /// <summary>
    /// Recomputed on every read from the current search text, unlike FilteredScoreRows, which is
    /// cached in a field.
    /// </summary>
    private IReadOnlyList<PickerRankingRow> FilteredRankings => FilterPickerRankings();

    /// <summary>
    /// Cached list that is refreshed only by the pickerSearchText setter, so it goes stale if
    /// scoreSnapshot changes without that list being rebuilt.
    /// </summary>
    private IReadOnlyList<PickerScoreRow> FilteredScoreRows => filteredScoreRows;

    private PickerScoreRow? SelectedScoreRow =>
        scoreSnapshot.Rankings.FirstOrDefault(row => row.EmployeeId == selectedEmployeeId)
        ?? scoreSnapshot.Rankings.FirstOrDefault();

    private IReadOnlyList<PickerScoreSessionPoint> SelectedScoreSessions => selectedScoreSessions;

    /// <summary>
    /// With no matching session key, including a null one, this resolves to the last session in the
    /// list rather than the first.
    /// </summary>
    private PickerScoreSessionPoint? SelectedScoreSession =>
        SelectedScoreSessions.FirstOrDefault(point => point.SessionKey == selectedScoreSessionKey)
        ?? SelectedScoreSessions.LastOrDefault();

    private IReadOnlyList<PickerScoreHourlyPoint> SelectedHourlyScorePoints => selectedHourlyScorePoints;

    /// <summary>
    /// Gives the selected picker's trend points sorted by WorkDate, or an empty array when there
    /// are no rankings.
    /// </summary>
    private IReadOnlyList<PickerTrendPoint> SelectedPickerTrend =>
        SelectedRanking is not null
            ? trends.Where(point => point.EmployeeId == SelectedRanking.EmployeeId).OrderBy(point => point.WorkDate).ToArray()
            : [];

    /// <summary>
    /// Counts only exact, case-sensitive "Improving" classifications.
    /// </summary>
    private int ImprovingCount => rankings.Count(row => row.Classification == "Improving");
    /// <summary>
    /// An unweighted mean of per-picker averages: pickers at 10 and 20 kg/h give 15 whatever their
    /// hours. An empty list gives 0 instead of letting Average throw.
    /// </summary>
    private decimal AverageOfAverages => rankings.Count == 0 ? 0m : rankings.Average(row => row.AverageKgsPerHour);
    private string HeroCopy => "Read local season-scale Picking facts as reports without broad live yapi reads.";
    private string VisibleDataValue => trends.Count == 0 ? "None" : FormatVisibleDataRange();
    /// <summary>
    /// Pickers are counted by distinct EmployeeId; for example, three rows for two employees read
    /// "2 pickers, 3 rows".
    /// </summary>
    private string VisibleDataCaption => trends.Count == 0
        ? "No trend rows loaded"
        : $"{trends.Select(point => point.EmployeeId).Distinct().Count()} pickers, {trends.Count} rows";
    private string SeasonComparisonDescription => comparisonRows.Count == 0
        ? "Season comparisons are hidden until the local cache contains comparable picker facts for the current and previous seasons."
        : "Pickers found in both the current and previous season ranges.";
    /// <summary>
    /// The "Overview" view turns on both the performance and improvement sections, while every
    /// other view name turns on at most one section.
    /// </summary>
    private bool ShowPickerPerformance => selectedReportView is "Overview" or "Picker Performance";
    private bool ShowImprovement => selectedReportView is "Overview" or "Improvement";
    private bool ShowSeasonCompare => selectedReportView == "Season Compare";
    private bool ShowPickerIndex => selectedReportView == "Picker Index";
    private bool ShowPickerScores => selectedReportView == "Picker Scores";
    private bool ShowUnitDetails => selectedReportView == "Unit Details";

    private IReadOnlyList<UnitDetailTrendPoint> SelectedUnitDetailPoints => GetSelectedUnitDetailPoints();
    private decimal UnitDetailTotalKgs => SelectedUnitDetailPoints.Sum(point => point.Kgs);

    private string SelectedUnitDetailTitle
    {
        get
        {
            // The sentinel key for the combined selection is checked before any per-option lookup.
            if (selectedUnitDetailKey == AllUnitDetailsKey)
            {
                return "All Unit Details";
            }

            // Options are matched on the same composite key of unit name, detail and rubbish flag
            // that SelectUnitDetail builds, and a generic title is used when none matches.
            var option = unitDetailSnapshot.UnitDetails.FirstOrDefault(option =>
                UnitDetailKey(option.UnitName, option.UnitDetail, option.IsRubbish) == selectedUnitDetailKey);
            return option is null ? "Unit Detail" : FormatUnitDetailName(option.UnitName, option.UnitDetail);
        }
    }

    private AgrChartModel PickerVsSessionChart => BuildPickerVsSessionChart();
    private AgrChartModel QuadrantChart => BuildQuadrantChart();
    private AgrChartModel UnitDetailTrendChart => BuildUnitDetailTrendChart();
    /// <summary>
    /// An empty chart stands in until the score data has built a chart.
    /// </summary>
    private AgrChartModel ScoreSessionChart => scoreSessionChart ?? EmptyChart("Session", "score");
    private AgrChartModel ScoreHourlyChart => scoreHourlyChart ?? EmptyChart("Hour", "score");

    /// <summary>
    /// A property, not a field, so that binding the search box also rebuilds filteredScoreRows,
    /// while the rankings list filters itself on read.
    /// </summary>
    private string pickerSearchText
    {
        get => pickerSearchTextValue;
        set
        {
            pickerSearchTextValue = value;
            filteredScoreRows = FilterPickerScoreRows();
        }
    }

    /// <summary>
    /// Order matters here: SeasonStartMonth reads reportContext, so the context must load first,
    /// and SelectedRange needs rangeOptions before reports load.
    /// </summary>
    protected override async Task OnInitializedAsync()
    {
        await LoadReportContextAsync();
        rangeOptions = BuildRangeOptions(SeasonStartMonth);
        selectedRangeKey = rangeOptions.First().Key;
        OrganisationSelection.Changed += HandleOrganisationChanged;
        await LoadReportsAsync();
    }

    /// <summary>
    /// Clearing both selections lets the fallback properties pick the first picker and last session
    /// of the newly loaded data.
    /// </summary>
    private async Task SelectRangeAsync(HistoryRangeOption option)
    {
        selectedRangeKey = option.Key;
        selectedEmployeeId = null;
        selectedScoreSessionKey = null;
        ResetScoreState();
        await LoadReportsAsync();
    }

    /// <summary>
    /// Score data is loaded only when the Picker Scores view is chosen; other views just change
    /// which sections show.
    /// </summary>
    private async Task SelectReportViewAsync(string view)
    {
        selectedReportView = view;
        if (view == "Picker Scores")
        {
            await LoadScoreAsync();
        }
    }

    private void SelectPicker(int employeeId)
    {
        selectedEmployeeId = employeeId;
    }

    /// <summary>
    /// Calls PrepareSelectedScoreData with its default arguments, whereas choosing a session passes
    /// resetSession: false to keep the chosen key.
    /// </summary>
    private void SelectScorePicker(int employeeId)
    {
        selectedEmployeeId = employeeId;
        PrepareSelectedScoreData();
    }

    private void SelectScoreSession(ChangeEventArgs args)
    {
        // A null event value becomes a null key, which SelectedScoreSession resolves to the last
        // session.
        selectedScoreSessionKey = args.Value?.ToString();
        PrepareSelectedScoreData(resetSession: false);
    }

    private void SelectUnitDetail(ChangeEventArgs args)
    {
        // A null value falls back to the all-unit-details selection.
        selectedUnitDetailKey = args.Value?.ToString() ?? AllUnitDetailsKey;
    }

    private void SelectUnitDetail(UnitDetailOption option)
    {
        selectedUnitDetailKey = UnitDetailKey(option.UnitName, option.UnitDetail, option.IsRubbish);
    }

    private void SelectPickerPerformanceMode(string mode)
    {
        // Modes that are not enabled are ignored, and the current mode stays in place.
        if (EnabledPickerPerformanceModes.Contains(mode))
        {
            selectedPickerPerformanceMode = mode;
        }
    }

    /// <summary>
    /// The search is trimmed and matched case-insensitively as a substring of name, classification
    /// or invariant-culture id; for example, "12" matches ids 312 and 1205.
    /// </summary>
    private IReadOnlyList<PickerRankingRow> FilterPickerRankings()
    {
        if (string.IsNullOrWhiteSpace(pickerSearchText))
        {
            return rankings;
        }

        var search = pickerSearchText.Trim();
        return rankings.Where(row =>
            row.EmployeeName.Contains(search, StringComparison.OrdinalIgnoreCase)
            || row.Classification.Contains(search, StringComparison.OrdinalIgnoreCase)
            || row.EmployeeId.ToString(CultureInfo.InvariantCulture).Contains(search, StringComparison.OrdinalIgnoreCase)).ToArray();
    }

    /// <summary>
    /// Same search as the rankings filter, except that classification is not matched.
    /// </summary>
    private IReadOnlyList<PickerScoreRow> FilterPickerScoreRows()
    {
        if (string.IsNullOrWhiteSpace(pickerSearchText))
        {
            return scoreSnapshot.Rankings;
        }

        var search = pickerSearchText.Trim();
        return scoreSnapshot.Rankings.Where(row =>
            row.EmployeeName.Contains(search, StringComparison.OrdinalIgnoreCase)
            || row.EmployeeId.ToString(CultureInfo.InvariantCulture).Contains(search, StringComparison.OrdinalIgnoreCase)).ToArray();
    }

    private async Task ExportRegressionFactsAsync()
    {
        // Does nothing when no organisation is selected or this export is already running.
        if (OrganisationSelection.Current is null || isRegressionExporting)
        {
            return;
        }

        isRegressionExporting = true;
        try
        {
            // Each numbered checkpoint is awaited before the next step starts, so the checkpoints
            // record progress in order.
            await SetRegressionExportCheckpointAsync("1. export clicked");

            // Passes the selected range's start and end dates and an empty employee id array.
            var filter = new PickingHistoryReportFilter(SelectedRange.StartDate, SelectedRange.EndDate, Array.Empty<int>());
            await SetRegressionExportCheckpointAsync("2. facts query started");

            var facts = await HistoryCache.GetPickerRegressionFactsAsync(OrganisationSelection.Current, filter);
            await SetRegressionExportCheckpointAsync($"3. facts query completed with {facts.Count.ToString(CultureInfo.InvariantCulture)} rows");

            // Non-blank weather messages are de-duplicated ordinally and appended once to the
            // final diagnostic.
            var weatherDiagnostics = facts
                .Select(fact => fact.WeatherDiagnostic)
                .Where(message => !string.IsNullOrWhiteSpace(message))
                .Distinct(StringComparer.Ordinal)
                .ToArray();

            await SetRegressionExportCheckpointAsync("4. XLSX build started");
            // The 19 header names must stay in the same order as the 19 Row arguments below, since
            // each header labels its column by position.
            var resourceList = new PickingResourceList(
                "picker-regression-facts",
                "Picker Regression Facts",
                ["Session Key", "Work Date", "Employee Id", "Employee Name", "Block Id", "Recorded Hour", "Kgs", "Hours Worked", "Kgs Per Hour", "Team Size", "Division Code", "Location Id", "Latitude", "Longitude", "temperature_2m", "relative_humidity_2m", "precipitation", "precipitation_48h_mm", "Activity Id"],
                facts.Select(fact => Row(
                    fact.SessionKey,
                    fact.WorkDate,
                    fact.EmployeeId,
                    fact.EmployeeName,
                    fact.BlockId,
                    fact.RecordedHour,
                    fact.Kgs,
                    fact.HoursWorked,
                    fact.KgsPerHour,
                    fact.TeamSize,
                    fact.DivisionCode,
                    fact.LocationId,
                    fact.Latitude,
                    fact.Longitude,
                    fact.Temperature2m,
                    fact.RelativeHumidity2m,
                    fact.Precipitation,
                    fact.Precipitation48hMm,
                    fact.ActivityId)).ToArray());
            // The file name embeds the selected range's start and end dates in yyyy-MM-dd form.
            var fileName = $"picker-regression-facts-{SelectedRange.StartDate:yyyy-MM-dd}-{SelectedRange.EndDate:yyyy-MM-dd}.xlsx";
            var bytes = PickingResourcesXlsxExporter.Export(resourceList);
            await SetRegressionExportCheckpointAsync($"5. XLSX build completed with {bytes.Length.ToString("N0", CultureInfo.InvariantCulture)} bytes");

            await SetRegressionExportCheckpointAsync("6. temp file write attempted");
            // The diagnostic copy is written before the download, so if this write throws, no
            // download is attempted.
            var diagnosticPath = await WriteRegressionExportDiagnosticCopyAsync(fileName, bytes);
            await SetRegressionExportCheckpointAsync($"7. temp file write completed: {diagnosticPath}");

            Logger.LogInformation(
                "Picker regression facts export generated {FactCount} rows into {ByteCount} bytes. Diagnostic copy: {DiagnosticPath}",
                facts.Count,
                bytes.Length,
                diagnosticPath);

            await SetRegressionExportCheckpointAsync("8. JS download attempted");
            var downloadDiagnostic = await DownloadBytesAsync(fileName, bytes);
            // Replaces whatever text the checkpoints left with a summary of row count, byte size,
            // temp path and the download method reported by DownloadBytesAsync.
            regressionExportDiagnostic = $"Export built {facts.Count.ToString(CultureInfo.InvariantCulture)} rows, {bytes.Length.ToString("N0", CultureInfo.InvariantCulture)} bytes. " +
                $"Temp copy: {diagnosticPath}. Download trigger: {downloadDiagnostic.Method}.";
            if (weatherDiagnostics.Length > 0)
            {
                regressionExportDiagnostic += " Weather: " + string.Join(" ", weatherDiagnostics);
            }
            Logger.LogInformation(
                "Picker regression facts export JS download completed with method {Method} and base64 length {Base64Length}.",
                downloadDiagnostic.Method,
                downloadDiagnostic.Base64Length);
        }
        catch (Exception ex)
        {
            Logger.LogError(ex, "Picker regression facts export failed.");
            // Appends the failure to the existing diagnostic text, so the last checkpoint reached
            // stays visible, and also surfaces the message.
            regressionExportDiagnostic = $"{regressionExportDiagnostic} | Export failed: {ex.GetType().Name}: {ex.Message}";
            message = ex.Message;
        }
        finally
        {
            // Runs on success and failure alike, and InvokeAsync queues the re-render through the
            // component's dispatcher.
            isRegressionExporting = false;
            await InvokeAsync(StateHasChanged);
        }
    }

    private async Task ExportRegressionAnalysisAsync()
    {
        if (OrganisationSelection.Current is null || isRegressionAnalysisExporting)
        {
            return;
        }

        isRegressionAnalysisExporting = true;
        try
        {
            // This export sets no checkpoints, so on an early failure this starting text is what
            // the failure note is appended to.
            regressionExportDiagnostic = "Building regression analysis export.";
            var filter = new PickingHistoryReportFilter(SelectedRange.StartDate, SelectedRange.EndDate, Array.Empty<int>());
            var analysis = await HistoryCache.GetPickerRegressionAnalysisAsync(OrganisationSelection.Current, filter);
            // The analysis becomes several resource lists, and the exporter overload writes them
            // into one workbook.
            var resourceLists = BuildRegressionAnalysisWorkbook(analysis);
            var fileName = $"picker-regression-analysis-{SelectedRange.StartDate:yyyy-MM-dd}-{SelectedRange.EndDate:yyyy-MM-dd}.xlsx";
            var bytes = PickingResourcesXlsxExporter.Export(resourceLists);
            var diagnosticPath = await WriteRegressionExportDiagnosticCopyAsync(fileName, bytes);
            var downloadDiagnostic = await DownloadBytesAsync(fileName, bytes);
            // The reported row count comes from analysis.Metrics, not from counting the workbook
            // rows.
            regressionExportDiagnostic = $"Analysis export built {analysis.Metrics.RowCount.ToString(CultureInfo.InvariantCulture)} rows, " +
                $"{bytes.Length.ToString("N0", CultureInfo.InvariantCulture)} bytes. " +
                $"Temp copy: {diagnosticPath}. Download trigger: {downloadDiagnostic.Method}.";
        }
        catch (Exception ex)
        {
            Logger.LogError(ex, "Picker regression analysis export failed.");
            regressionExportDiagnostic = $"{regressionExportDiagnostic} | Analysis failed: {ex.GetType().Name}: {ex.Message}";
        }
        finally
        {
            // Only the guard flag is reset here, with no StateHasChanged call and no change to
            // message.
            isRegressionAnalysisExporting = false;
        }
    }
}
