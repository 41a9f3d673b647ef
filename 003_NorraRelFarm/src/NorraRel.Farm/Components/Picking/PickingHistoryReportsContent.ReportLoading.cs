/*
 * Loads the picking history reports for the selected organisation and date range from the history
 * cache, and keeps the picker score view consistent with the current selection. LoadReportsAsync
 * runs the load in a fixed order: cache status, rankings and unit detail trends, then trends for
 * the ranked employees, then a comparison with the previous season. If any step fails, all of
 * these are cleared together with the score state. PrepareSelectedScoreData works from
 * scoreSnapshot to pick out the selected picker's sessions and the chosen session's hourly points,
 * then rebuilds both score charts. The fields here are shared with the rest of the partial class.
 */
using System;
using System.Collections.Generic;
using System.IO.Compression;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using NorraRel.Components.Charts;
using NorraRel.Farm.Contracts;
using NorraRel.Services;
using Yummy.Types;

namespace NorraRel.Farm.Components.Picking {
    public partial class PickingHistoryReportsContent {
        /// <summary>
        /// Marks the unit detail filter as showing every unit detail; LoadReportsAsync switches
        /// back to it when the previous selection is no longer offered.
        /// </summary>
        private const string AllUnitDetailsKey = "__all__";

        /// <summary>
        /// Holds the cache status last read for the selected range; after a successful load its
        /// StatusMessage becomes the message.
        /// </summary>
        private PickingHistoryCacheStatus? status;
        /// <summary>
        /// PrepareSelectedScoreData rebuilds this chart and ResetScoreState sets it to null.
        /// </summary>
        private AgrChartModel? scoreSessionChart;
        private AgrChartModel? scoreHourlyChart;
        /// <summary>
        /// LoadReportsAsync sets this only while it is null, to the first ranked employee, so an
        /// earlier choice stays even if a new range no longer ranks that picker.
        /// </summary>
        private int? selectedEmployeeId;
        /// <summary>
        /// Holds the session key of the chosen entry in selectedScoreSessions, or null when the
        /// selected picker has no sessions.
        /// </summary>
        private string? selectedScoreSessionKey;
        /// <summary>
        /// Shows progress text while loading, then the cache status message or the exception
        /// message.
        /// </summary>
        private string? message;
        private bool isLoading;

        /// <summary>
        /// Turns a regression analysis into a list of lists, each with an id, a title, column
        /// headers and rows. The first list holds metric and value pairs; each of the others has
        /// one row per record, in the order its collection gives them. Each header array must match
        /// the order of the values passed to Row on the same line.
        /// </summary>
        private static IReadOnlyList<PickingResourceList> BuildRegressionAnalysisWorkbook(PickerRegressionAnalysis analysis) =>
            new[] {
                List("model-summary", "Model Summary", new[] { "Metric", "Value" }, new[] {
                    Row("row_count", analysis.Metrics.RowCount),
                    Row("feature_count", analysis.Metrics.FeatureCount),
                    Row("r_squared", analysis.Metrics.RSquared),
                    Row("mae_kg_per_hour", analysis.Metrics.MeanAbsoluteError),
                    Row("rmse_kg_per_hour", analysis.Metrics.RootMeanSquaredError),
                    Row("before_weather_r_squared", analysis.Metrics.BeforeWeatherRSquared),
                    Row("after_weather_r_squared", analysis.Metrics.AfterWeatherRSquared),
                    Row("delta_r_squared", analysis.Metrics.DeltaRSquared),
                    Row("weather_available_rows", analysis.Metrics.WeatherAvailableRows),
                    Row("weather_missing_rows", analysis.Metrics.WeatherMissingRows),
                    Row("baseline_location_id", analysis.Metrics.BaselineLocationId),
                    Row("location_count", analysis.Metrics.LocationCount),
                    Row("finding", analysis.Metrics.Summary) }),
                List("coefficients", "Coefficients", new[] { "Feature Name", "Coefficient Value", "Interpretation" },
                    analysis.Coefficients.Select(row => Row(row.FeatureName, row.CoefficientValue, row.Interpretation))),
                List("kg-distribution", "Kg/Hr Distribution", new[] { "kg_per_hour bin", "Row Count", "Average kg_per_hour" },
                    analysis.KgsPerHourDistribution.Select(row => Row(row.Bin, row.Count, row.AverageValue))),
                List("residual-distribution", "Residual Distribution", new[] { "residual kg/hour bin", "Row Count", "Average residual" },
                    analysis.ResidualDistribution.Select(row => Row(row.Bin, row.Count, row.AverageValue))),
                List("actual-vs-expected", "Actual Vs Expected", new[] { "Work Date", "Employee Id", "Employee Name", "Actual kg/hour", "Expected kg/hour", "Residual kg/hour", "Outperformance %", "temperature_2m", "relative_humidity_2m", "precipitation" },
                    analysis.PredictionSample.Select(row => Row(row.WorkDate, row.EmployeeId, row.EmployeeName, row.ActualKgsPerHour, row.ExpectedKgsPerHour, row.ResidualKgsPerHour, row.OutperformancePercent, row.Temperature2m, row.RelativeHumidity2m, row.Precipitation))),
                List("picker-residuals", "Picker Residuals", new[] { "Employee Id", "Employee Name", "Rows", "Average Actual kg/hour", "Average Expected kg/hour", "Average Residual kg/hour", "Average Outperformance %" },
                    analysis.PickerResiduals.Select(row => Row(row.EmployeeId, row.EmployeeName, row.RowCount, row.AverageActualKgsPerHour, row.AverageExpectedKgsPerHour, row.AverageResidualKgsPerHour, row.AverageOutperformancePercent))),
                List("score-comparison", "Score Comparison", new[] { "Employee Id", "Employee Name", "Rows", "Score Before Weather", "Score After Weather", "Score Delta" },
                    analysis.PickerScoreComparisons.Select(row => Row(row.EmployeeId, row.EmployeeName, row.RowCount, row.ScoreBeforeWeather, row.ScoreAfterWeather, row.ScoreDelta))),
                List("precipitation", "Precipitation", new[] { "Variable", "Bin", "Rows", "Average Actual kg/hour", "Average Expected kg/hour", "Average Residual kg/hour", "Average Outperformance %" },
                    analysis.PrecipitationRelationship.Select(row => Row(row.VariableName, row.Bin, row.RowCount, row.AverageActualKgsPerHour, row.AverageExpectedKgsPerHour, row.AverageResidualKgsPerHour, row.AverageOutperformancePercent))),
                List("precipitation-48h", "Precipitation 48h", new[] { "Variable", "Bin", "Rows", "Average Actual kg/hour", "Average Expected kg/hour", "Average Residual kg/hour", "Average Outperformance %" },
                    analysis.Precipitation48hRelationship.Select(row => Row(row.VariableName, row.Bin, row.RowCount, row.AverageActualKgsPerHour, row.AverageExpectedKgsPerHour, row.AverageResidualKgsPerHour, row.AverageOutperformancePercent))),
                List("temperature", "Temperature", new[] { "Variable", "Bin", "Rows", "Average Actual kg/hour", "Average Expected kg/hour", "Average Residual kg/hour", "Average Outperformance %" },
                    analysis.TemperatureRelationship.Select(row => Row(row.VariableName, row.Bin, row.RowCount, row.AverageActualKgsPerHour, row.AverageExpectedKgsPerHour, row.AverageResidualKgsPerHour, row.AverageOutperformancePercent))),
                List("humidity", "Humidity", new[] { "Variable", "Bin", "Rows", "Average Actual kg/hour", "Average Expected kg/hour", "Average Residual kg/hour", "Average Outperformance %" },
                    analysis.HumidityRelationship.Select(row => Row(row.VariableName, row.Bin, row.RowCount, row.AverageActualKgsPerHour, row.AverageExpectedKgsPerHour, row.AverageResidualKgsPerHour, row.AverageOutperformancePercent))),
                List("correlations", "Correlations", new[] { "Variable", "kg_per_hour", "residual_kg_per_hour", "outperformance_percent", "temperature_2m", "relative_humidity_2m", "precipitation", "precipitation_48h_mm" },
                    analysis.Correlations.Select(row => Row(row.Variable, row.KgsPerHour, row.ResidualKgsPerHour, row.OutperformancePercent, row.Temperature2m, row.RelativeHumidity2m, row.Precipitation, row.Precipitation48hMm)))
            };

        /// <summary>
        /// Clears every piece of score view state to empty or null, so no chart or session stays
        /// from an earlier picker or range.
        /// </summary>
        private void ResetScoreState() {
            scoreSnapshot = PickerScoreSnapshot.Empty;
            filteredScoreRows = Array.Empty<PickerScoreRow>();
            selectedScoreSessions = Array.Empty<PickerScoreSessionPoint>();
            selectedHourlyScorePoints = Array.Empty<PickerScoreHourlyPoint>();
            scoreSessionChart = null;
            scoreHourlyChart = null;
            selectedScoreSessionKey = null;
            scoreRangeKey = string.Empty;
        }

        /// <summary>
        /// With resetSession true, the latest session of the selected picker is always chosen; with
        /// false, the current session key is kept if that picker still has a session with it.
        /// </summary>
        private void PrepareSelectedScoreData(bool resetSession = true) {
            PickerScoreRow? selected = SelectedScoreRow;
            selectedScoreSessions = selected is null
                ? Array.Empty<PickerScoreSessionPoint>()
                : scoreSnapshot.Sessions
                    .Where(point => point.EmployeeId == selected.EmployeeId)
                    .OrderBy(point => point.WorkDate)
                    .ToArray();

            // For example, when resetSession is false and the key is still in the list, nothing
            // changes. Otherwise the last session is taken, which is the latest WorkDate because
            // of the ascending sort, or null when the list is empty.
            if (resetSession || selectedScoreSessions.All(point => point.SessionKey != selectedScoreSessionKey)) {
                selectedScoreSessionKey = selectedScoreSessions.LastOrDefault()?.SessionKey;
            }

            PickerScoreSessionPoint? selectedSession = SelectedScoreSession;
            // Keeps only hourly points whose employee and session key both match the chosen
            // session, sorted by hour.
            selectedHourlyScorePoints = selectedSession is null
                ? Array.Empty<PickerScoreHourlyPoint>()
                : scoreSnapshot.HourlyPoints
                    .Where(point => point.EmployeeId == selectedSession.EmployeeId
                        && point.SessionKey == selectedSession.SessionKey)
                    .OrderBy(point => point.RecordedHour)
                    .ToArray();

            // Both charts are rebuilt on every call, even when the selection has not changed.
            scoreSessionChart = BuildScoreSessionChart();
            scoreHourlyChart = BuildScoreHourlyChart();
        }

        private async Task LoadReportsAsync() {
            // Without an organisation nothing is loaded and isLoading stays unchanged.
            if (OrganisationSelection.Current is null) return;

            isLoading = true;
            message = "Reading local Picking history cache.";

            try {
                // The filter has no employee ids; it is used for rankings and unit details, and
                // the trend request reuses it with the ranked ids put in.
                var filter = new PickingHistoryReportFilter(SelectedRange.StartDate, SelectedRange.EndDate, Array.Empty<int>());
                status = await HistoryCache.GetStatusAsync(OrganisationSelection.Current, SelectedRange.StartDate, SelectedRange.EndDate);
                rankings = await HistoryCache.GetPickerRankingsAsync(OrganisationSelection.Current, filter);
                unitDetailSnapshot = await HistoryCache.GetUnitDetailTrendsAsync(OrganisationSelection.Current, filter);

                // The unit detail selection is kept only if it is the all-details key or equals
                // the key that UnitDetailKey builds from the name, detail and rubbish flag of one
                // of the returned options.
                if (selectedUnitDetailKey != AllUnitDetailsKey &&
                    unitDetailSnapshot.UnitDetails.All(option => UnitDetailKey(option.UnitName, option.UnitDetail, option.IsRubbish) != selectedUnitDetailKey)) {
                    selectedUnitDetailKey = AllUnitDetailsKey;
                }

                int[] employeeIds = rankings.Select(row => row.EmployeeId).ToArray();
                // When nobody is ranked, trends become empty without asking the cache.
                trends = employeeIds.Length == 0
                    ? Array.Empty<PickerTrendPoint>()
                    : await HistoryCache.GetPickerTrendsAsync(
                        OrganisationSelection.Current,
                        filter with { EmployeeIds = employeeIds });

                selectedEmployeeId ??= rankings.FirstOrDefault()?.EmployeeId;
                // The season comparison uses its own season ranges, not SelectedRange.
                comparisonRows = await LoadSeasonComparisonAsync();
                // This can be null when the cache returns no status.
                message = status?.StatusMessage;
            } catch (Exception error) {
                message = error.Message;
                rankings = Array.Empty<PickerRankingRow>();
                trends = Array.Empty<PickerTrendPoint>();
                comparisonRows = Array.Empty<SeasonComparisonRow>();
                unitDetailSnapshot = UnitDetailTrendSnapshot.Empty;
                ResetScoreState();
            } finally {
                // Runs on success and on failure, so the loading flag is always cleared.
                isLoading = false;
            }
        }

        /// <summary>
        /// Compares each picker's average kg per hour in the current season with the previous one.
        /// It returns an empty list when there is no organisation or when either season has no
        /// rankings.
        /// </summary>
        private async Task<IReadOnlyList<SeasonComparisonRow>> LoadSeasonComparisonAsync() {
            if (OrganisationSelection.Current is null) return Array.Empty<SeasonComparisonRow>();

            // Uses yesterday rather than today; for example, a run on 10 March gives 9 March.
            var today = DateOnly.FromDateTime(DateTime.Today.AddDays(-1));
            var currentSeason = YummySeason.FromDate(today, SeasonStartMonth);
            var previousSeason = currentSeason.GetLastSeason();
            // The current season runs from its start to the earlier of yesterday and the season
            // end; for example, with a season ending 31 August and yesterday on 9 March, it ends
            // on 9 March.
            var currentFilter = new PickingHistoryReportFilter(
                DateOnly.FromDateTime(currentSeason.StartDate),
                today < DateOnly.FromDateTime(currentSeason.EndDate) ? today : DateOnly.FromDateTime(currentSeason.EndDate),
                Array.Empty<int>());
            // The previous season is always taken in full.
            var previousFilter = new PickingHistoryReportFilter(
                DateOnly.FromDateTime(previousSeason.StartDate),
                DateOnly.FromDateTime(previousSeason.EndDate),
                Array.Empty<int>());

            var currentRows = await HistoryCache.GetPickerRankingsAsync(OrganisationSelection.Current, currentFilter);
            var previousRows = await HistoryCache.GetPickerRankingsAsync(OrganisationSelection.Current, previousFilter);
            if (currentRows.Count == 0 || previousRows.Count == 0) return Array.Empty<SeasonComparisonRow>();

            // This inner join keeps only employees ranked in both seasons, and the name comes from
            // the current season. Delta is current minus previous, so 42.5 against 38.0 gives 4.5.
            // Rows are sorted by the size of the change, so a delta of -6 comes before 4.5. An
            // employee id that appears twice in either list gives more than one row.
            return currentRows.Join(previousRows,
                    current => current.EmployeeId,
                    previous => previous.EmployeeId,
                    (current, previous) => new SeasonComparisonRow(
                        current.EmployeeId,
                        current.EmployeeName,
                        previous.AverageKgsPerHour,
                        current.AverageKgsPerHour,
                        current.AverageKgsPerHour - previous.AverageKgsPerHour))
                .OrderByDescending(row => Math.Abs(row.Delta))
                .ToArray();
        }
    }
}
