/*
 * Renders a farm operations dashboard at /farm. It asks the injected picking history cache for a
 * dashboard covering a resolved date range, the current organisation and an optional location,
 * then turns the result into an immutable display snapshot of formatted labels, metrics, hourly
 * output points, location and block rows and insights. The page starts on hard-coded sample
 * figures. Initialisation subscribes to organisation and workspace change events and starts a
 * load, and the timeframe, date and location handlers update shared selection fields and trigger
 * reloads. LoadLiveDashboardAsync runs one load at a time with two flags, and a failed load shows
 * an empty dashboard carrying the error message.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;
using NorraRel.Components.Charts;
using NorraRel.Dashboard.Components;
using NorraRel.Farm.Contracts;
using NorraRel.Services;

namespace NorraRel.Farm.Pages;

[Route("/farm")]
public partial class FarmOverview : IDisposable
{
    /// <summary>
    /// Timeframe mode values compared against the control value in HandleTimeframeModeChanged and
    /// ResolveDateRange. Only "today" ignores the selected dates; "date" and any other value use
    /// them.
    /// </summary>
    private const string TimeframeToday = "today";
    private const string TimeframeDate = "date";
    private const string TimeframeRange = "range";

    /// <summary>
    /// OrganisationSelection and WorkspaceSession both raise Changed events, which OnInitialized
    /// subscribes to and Dispose removes.
    /// </summary>
    [Inject] private IPickingHistoryCache HistoryCache { get; set; } = default!;
    [Inject] private IWorkspaceSession WorkspaceSession { get; set; } = default!;
    [Inject] private OrganisationSelectionState OrganisationSelection { get; set; } = default!;

    /// <summary>
    /// Sample data lets the page render straight away, until the first load returns. A load that
    /// throws shows an empty dashboard with its error instead.
    /// </summary>
    private FarmOverviewSnapshot snapshot = FarmOverviewSnapshot.Sample();
    /// <summary>
    /// Seeded from the sample locations so the selector has entries before any load. A successful
    /// load replaces it only when it returns at least one location and no location is selected, so
    /// narrowing to one farm keeps the full list.
    /// </summary>
    private IReadOnlyList<LocationOption> locationOptions = FarmOverviewSnapshot.Sample().Locations
        .Select(location => new LocationOption(location.LocationId, location.Name))
        .ToArray();
    /// <summary>
    /// The page opens in today mode with both dates set to the current day.
    /// </summary>
    private string timeframeMode = TimeframeToday;
    private DateOnly selectedStartDate = DateOnly.FromDateTime(DateTime.Today);
    private DateOnly selectedEndDate = DateOnly.FromDateTime(DateTime.Today);
    /// <summary>
    /// Set while a load is in flight. LoadLiveDashboardAsync reads it to decide whether to queue a
    /// change instead of starting a second load.
    /// </summary>
    private bool isLoadingLiveData;
    /// <summary>
    /// Records that one or more changes arrived during a load. Several such changes collapse into
    /// one follow-up load.
    /// </summary>
    private bool reloadPending;
    /// <summary>
    /// Null means the organisation-wide view and is passed to FromLiveData as isOrganisationView; a
    /// value narrows the load to that location.
    /// </summary>
    private int? selectedLocationId;
    /// <summary>
    /// Empty string when no location is selected. HandleLocationChanged parses the value back, and
    /// an empty or non-numeric value becomes null again.
    /// </summary>
    private string SelectedLocationValue => selectedLocationId?.ToString(System.Globalization.CultureInfo.InvariantCulture) ?? string.Empty;
    /// <summary>
    /// Rebuilt from the current snapshot on every access, so it follows each reload. Each hourly
    /// point gets a label and a tooltip, e.g. hour 9 with 2260 kg gives "09:00" and "2,260 kg", and
    /// 23.9 kg gives "23.9 kg".
    /// </summary>
    private AgrChartModel OutputChart => new(
        "bar",
        new[]
        {
            new AgrChartDataset(
                "Actual kg",
                snapshot.OutputByHour.Select(point => new AgrChartPoint(
                        point.Hour,
                        point.ActualKgs,
                        $"{point.Hour:00}:00",
                        FormatDecimal(point.ActualKgs) + " kg"))
                    .ToArray(),
                "#23845f",
                "rgba(35,132,95,0.34)",
                false,
                0.25m)
        },
        new AgrChartOptions(
            null,
            "Hour",
            "kg picked",
            null,
            true,
            false,
            true,
            false,
            " kg"));

    /// <summary>
    /// Everything the page shows for one load. A load replaces the whole value, and the error path
    /// changes two fields with a `with` copy.
    /// </summary>
    private sealed record FarmOverviewSnapshot(
        string ViewLabel,
        string OperatingStatus,
        string OperatingMessage,
        string HourlyTotalLabel,
        string ConditionLabel,
        string ConditionMessage,
        IReadOnlyList<FarmMetric> Metrics,
        IReadOnlyList<HourlyOutputPoint> OutputByHour,
        FarmOperationalConditionSummary Conditions,
        IReadOnlyList<LocationTodayRow> Locations,
        IReadOnlyList<BlockTodayRow> Blocks,
        IReadOnlyList<FarmInsight> Insights)
    {
        /// <summary>
        /// Fixed figures shown before the first load finishes. The insights come from the same
        /// arrays through BuildInsights, so they agree with the sample rows, while the status,
        /// message and condition strings are fixed text.
        /// </summary>
        public static FarmOverviewSnapshot Sample()
        {
            var output = new[]
            {
                new HourlyOutputPoint(6, 410m),
                new HourlyOutputPoint(7, 920m),
                new HourlyOutputPoint(8, 1510m),
                new HourlyOutputPoint(9, 2260m),
                new HourlyOutputPoint(10, 3080m),
                new HourlyOutputPoint(11, 3840m),
                new HourlyOutputPoint(12, 4380m),
                new HourlyOutputPoint(13, 4810m),
            };

            var locations = new[]
            {
                new LocationTodayRow(101, "Location 101", 2860m, 108.6m, 23.9m, 119.7m, 24),
                new LocationTodayRow(102, "Location 102", 1950m, 88.4m, 17.8m, 109.6m, 18),
            };

            var blocks = new[]
            {
                new BlockTodayRow(246, "Location 101", 980m, 116.4m, 24.1m, 40.7m, 8),
                new BlockTodayRow(251, "Location 101", 760m, 109.2m, 22.8m, 33.3m, 6),
                new BlockTodayRow(242, "Location 102", 520m, 82.7m, 15.6m, 33.4m, 9),
                new BlockTodayRow(238, "Location 102", 430m, 79.8m, 14.9m, 28.9m, 7),
            };

            return new FarmOverviewSnapshot(
                ViewLabel: "Organisation / all farms",
                OperatingStatus: "4,810 kg",
                OperatingMessage: "42 active pickers and 229.3 picker hours in the selected sample.",
                HourlyTotalLabel: "4,810 kg total",
                ConditionLabel: "4 weather fields",
                ConditionMessage: "Sample condition values are shown until live cache rows are available.",
                Metrics: new[]
                {
                    new FarmMetric("Total kg", "4,810", "selected timeframe", string.Empty),
                    new FarmMetric("Active pickers", "42", "distinct pickers", string.Empty),
                    new FarmMetric("Actual kg/hour", "21.0", "kg per picker hour", string.Empty),
                    new FarmMetric("Picker hours", "229.3", "total hours worked", string.Empty),
                    new FarmMetric("Avg adjusted score", "96.8", "picker score average", string.Empty),
                    new FarmMetric("Locations", "2", "farms with kg", string.Empty),
                },
                OutputByHour: output,
                Conditions: new FarmOperationalConditionSummary(22.8m, 82m, 1.7m, 18.4m),
                Locations: locations,
                Blocks: blocks,
                Insights: BuildInsights(locations, blocks, output, 4810m, 42, 229.3m, 96.8m));
        }

        /// <summary>
        /// Maps each live row to a page record, keeping the cache's order, and formats every total
        /// for display. The live condition summary is passed through unchanged.
        /// </summary>
        public static FarmOverviewSnapshot FromLiveData(FarmOperationalDashboard live, string timeframeMode, bool isOrganisationView)
        {
            var output = live.HourlyOutput
                .Select(row => new HourlyOutputPoint(row.Hour, row.ActualKgs))
                .ToArray();
            var locations = live.Locations
                .Select(row => new LocationTodayRow(
                    row.LocationId,
                    row.LocationName,
                    row.TotalKgs,
                    row.AverageAdjustedScore,
                    row.AverageKgsPerHour,
                    row.TotalPickerHours,
                    row.ActivePickers))
                .ToArray();
            var blocks = live.Blocks
                .Select(row => new BlockTodayRow(
                    row.BlockId,
                    row.LocationName,
                    row.TotalKgs,
                    row.AverageAdjustedScore,
                    row.AverageKgsPerHour,
                    row.TotalPickerHours,
                    row.ActivePickers))
                .ToArray();
            var locationCount = locations.Length;
            // With no location selected the label is the organisation view. Otherwise it uses the
            // live location name, or "Selected farm" when that name is null.
            var viewLabel = isOrganisationView
                ? "Organisation / all farms"
                : live.LocationName ?? "Selected farm";
            // A single day in today mode reads "today live". A single day in another mode shows
            // that day as day, abbreviated month and year. A range joins both dates with "to".
            var periodLabel = live.StartDate == live.EndDate
                ? timeframeMode == TimeframeToday ? "today live" : live.StartDate.ToString("dd MMM yyyy", System.Globalization.CultureInfo.InvariantCulture)
                : $"{live.StartDate:dd MMM yyyy} to {live.EndDate:dd MMM yyyy}";
            // For example, 4810 kg gives "4,810 kg" and 64.5 kg gives "64.5 kg", following the 100
            // threshold in FormatDashboardDecimal.
            var status = FormatDashboardDecimal(live.TotalKgs) + " kg";

            // The "Total kg" metric always uses N0, unlike the other metrics, so 64.4 kg shows as
            // "64" here but as "64.4" in the status text.
            return new FarmOverviewSnapshot(
                ViewLabel: viewLabel,
                OperatingStatus: status,
                OperatingMessage: $"{FormatDashboardDecimal(live.TotalKgs)} kg, {live.ActivePickers.ToString(System.Globalization.CultureInfo.InvariantCulture)} active pickers, {FormatDashboardDecimal(live.TotalPickerHours)} picker hours for {periodLabel}.",
                HourlyTotalLabel: FormatDashboardDecimal(live.TotalKgs) + " kg total",
                ConditionLabel: ConditionCount(live.Conditions).ToString(System.Globalization.CultureInfo.InvariantCulture) + " weather fields",
                ConditionMessage: BuildConditionMessage(live.Conditions),
                Metrics: new[]
                {
                    new FarmMetric("Total kg", live.TotalKgs.ToString("N0", System.Globalization.CultureInfo.InvariantCulture), periodLabel, string.Empty),
                    new FarmMetric("Active pickers", live.ActivePickers.ToString(System.Globalization.CultureInfo.InvariantCulture), "distinct pickers", string.Empty),
                    new FarmMetric("Actual kg/hour", FormatDashboardDecimal(live.ActualKgsPerHour), "kg per picker hour", string.Empty),
                    new FarmMetric("Picker hours", FormatDashboardDecimal(live.TotalPickerHours), "total hours worked", string.Empty),
                    new FarmMetric("Avg adjusted score", FormatDashboardDecimal(live.AverageAdjustedScore), "picker score average", string.Empty),
                    new FarmMetric("Locations", locationCount.ToString(System.Globalization.CultureInfo.InvariantCulture), "farms with kg", string.Empty),
                },
                OutputByHour: output,
                Conditions: live.Conditions,
                Locations: locations,
                Blocks: blocks,
                Insights: BuildInsights(locations, blocks, output, live.TotalKgs, live.ActivePickers, live.TotalPickerHours, live.AverageAdjustedScore));
        }

        /// <summary>
        /// Always starts with two insights, then adds top location, top block and peak hour, each
        /// only when its list is non-empty, so the result holds two to five entries.
        /// OrderByDescending is stable, so on a tie the first row in input order wins.
        /// </summary>
        private static IReadOnlyList<FarmInsight> BuildInsights(
            IReadOnlyList<LocationTodayRow> locations,
            IReadOnlyList<BlockTodayRow> blocks,
            IReadOnlyList<HourlyOutputPoint> output,
            decimal totalKgs,
            int activePickers,
            decimal totalPickerHours,
            decimal averageScore)
        {
            var insights = new List<FarmInsight>
            {
                new("Selected total", $"{FormatDashboardDecimal(totalKgs)} kg from {activePickers.ToString(System.Globalization.CultureInfo.InvariantCulture)} pickers and {FormatDashboardDecimal(totalPickerHours)} picker hours."),
                new("Average adjusted score", FormatDashboardDecimal(averageScore) + " across selected picker-hour rows."),
            };

            var topLocation = locations.OrderByDescending(location => location.TotalKgs).FirstOrDefault();
            if (topLocation is not null)
            {
                insights.Add(new FarmInsight("Top location by kg", $"{topLocation.Name}: {FormatDashboardDecimal(topLocation.TotalKgs)} kg, {FormatDashboardDecimal(topLocation.AvgKgsPerHour)} kg/hr, {topLocation.ActivePickers.ToString(System.Globalization.CultureInfo.InvariantCulture)} pickers."));
            }

            var topBlock = blocks.OrderByDescending(block => block.TotalKgs).FirstOrDefault();
            if (topBlock is not null)
            {
                insights.Add(new FarmInsight("Top block by kg", $"Block {topBlock.BlockId.ToString(System.Globalization.CultureInfo.InvariantCulture)} at {topBlock.LocationName}: {FormatDashboardDecimal(topBlock.TotalKgs)} kg, {FormatDashboardDecimal(topBlock.AvgKgsPerHour)} kg/hr."));
            }

            // With the sample output the peak is hour 13 at 4810 kg, which gives "13:00 recorded
            // 4,810 kg.".
            var peakHour = output.OrderByDescending(hour => hour.ActualKgs).FirstOrDefault();
            if (peakHour is not null)
            {
                insights.Add(new FarmInsight("Highest output hour", peakHour.Hour.ToString("00", System.Globalization.CultureInfo.InvariantCulture) + ":00 recorded " + FormatDashboardDecimal(peakHour.ActualKgs) + " kg."));
            }

            return insights;
        }

        /// <summary>
        /// Lists the weather values in a fixed order: 48h rain, temperature, humidity, then hourly
        /// rain. Null fields are dropped. For example, only temperature 22.8 and humidity 82 give
        /// "temperature 22.8 C, humidity 82.0%.".
        /// </summary>
        private static string BuildConditionMessage(FarmOperationalConditionSummary conditions)
        {
            var parts = new[]
            {
                conditions.AveragePrecipitation48hMm is null ? null : "48h rain " + FormatDashboardDecimal(conditions.AveragePrecipitation48hMm.Value) + " mm",
                conditions.AverageTemperatureC is null ? null : "temperature " + FormatDashboardDecimal(conditions.AverageTemperatureC.Value) + " C",
                conditions.AverageHumidityPercent is null ? null : "humidity " + FormatDashboardDecimal(conditions.AverageHumidityPercent.Value) + "%",
                conditions.AveragePrecipitationMm is null ? null : "hourly rain " + FormatDashboardDecimal(conditions.AveragePrecipitationMm.Value) + " mm",
            }.Where(part => part is not null);

            var message = string.Join(", ", parts);
            // When all four fields are null, the join produces an empty string and the fallback
            // sentence is returned with no trailing period added.
            return string.IsNullOrWhiteSpace(message)
                ? "No weather values are attached to the selected picker-hour rows."
                : message + ".";
        }

        /// <summary>
        /// Counts the non-null weather fields, from 0 to 4. Two present values give the condition
        /// label "2 weather fields".
        /// </summary>
        private static int ConditionCount(FarmOperationalConditionSummary conditions) =>
            new decimal?[]
            {
                conditions.AverageTemperatureC,
                conditions.AverageHumidityPercent,
                conditions.AveragePrecipitationMm,
                conditions.AveragePrecipitation48hMm,
            }.Count(value => value is not null);

        /// <summary>
        /// Values of 100 or more lose their decimals, e.g. 229.3 gives "229". Smaller values,
        /// negatives included, keep one place, e.g. 21.04 gives "21.0".
        /// </summary>
        private static string FormatDashboardDecimal(decimal value) =>
            value.ToString(value >= 100m ? "N0" : "N1", System.Globalization.CultureInfo.InvariantCulture);
    }

    /// <summary>
    /// ToneClass is an empty string in every metric built here.
    /// </summary>
    private sealed record FarmMetric(string Label, string Value, string Trend, string ToneClass);

    /// <summary>
    /// Hour is a decimal and is formatted with "00" for chart and insight labels.
    /// </summary>
    private sealed record HourlyOutputPoint(decimal Hour, decimal ActualKgs);

    /// <summary>
    /// LocationId is nullable and is copied unchanged from the live location rows.
    /// </summary>
    private sealed record LocationTodayRow(
        int? LocationId,
        string Name,
        decimal TotalKgs,
        decimal AvgScore,
        decimal AvgKgsPerHour,
        decimal TotalPickerHours,
        int ActivePickers);

    private sealed record BlockTodayRow(
        int BlockId,
        string LocationName,
        decimal TotalKgs,
        decimal AvgScore,
        decimal AvgKgsPerHour,
        decimal TotalPickerHours,
        int ActivePickers);
    private sealed record FarmInsight(string Title, string Detail);

    /// <summary>
    /// LocationId stays nullable so an option can carry the same id type as selectedLocationId.
    /// </summary>
    private sealed record LocationOption(int? LocationId, string LocationName);

    /// <summary>
    /// Subscribes before starting the first load, so a change raised during that load is queued
    /// rather than missed. The load is not awaited and the sample snapshot renders meanwhile;
    /// errors from the cache call are handled inside the load.
    /// </summary>
    protected override void OnInitialized()
    {
        OrganisationSelection.Changed += HandleChanged;
        WorkspaceSession.Changed += HandleChanged;
        _ = LoadLiveDashboardAsync();
    }

    /// <summary>
    /// Signed-out users get a fixed description. Signed-in users without an organisation get a
    /// prompt to choose one. Otherwise the organisation name prefixes the description.
    /// </summary>
    private string ResolveSubtitle()
    {
        var farmName = OrganisationSelection.Current?.Name ?? "Farm organisation";
        if (!WorkspaceSession.IsSignedIn)
        {
            return "Observed output, labour hours, location comparison, blocks, conditions, and hourly kg.";
        }

        return OrganisationSelection.Current is null
            ? "Choose a Farm organisation to connect live picking, block, weather, and location signals."
            : $"{farmName}: organisation and farm-level operational metrics for the selected timeframe.";
    }

    /// <summary>
    /// Same 100 threshold as FormatDashboardDecimal. Used by the chart tooltips and FormatNullable.
    /// </summary>
    private static string FormatDecimal(decimal value) =>
        value.ToString(value >= 100m ? "N0" : "N1", System.Globalization.CultureInfo.InvariantCulture);

    /// <summary>
    /// Null gives "n/a". A value adds the suffix after a space, e.g. 1.7 with "mm" gives "1.7 mm".
    /// </summary>
    private static string FormatNullable(decimal? value, string suffix) =>
        value is null ? "n/a" : FormatDecimal(value.Value) + " " + suffix;

    /// <summary>
    /// Year-month-day text, which TryReadDate parses back with the invariant culture.
    /// </summary>
    private static string FormatInputDate(DateOnly date) =>
        date.ToString("yyyy-MM-dd", System.Globalization.CultureInfo.InvariantCulture);

    /// <summary>
    /// The Changed events need a void handler, so the load is started and not awaited. Rendering
    /// inside the load goes through InvokeAsync.
    /// </summary>
    private void HandleChanged()
    {
        _ = LoadLiveDashboardAsync();
    }

    private async Task HandleTimeframeModeChanged(ChangeEventArgs args)
    {
        // A null control value falls back to today mode.
        timeframeMode = Convert.ToString(args.Value, System.Globalization.CultureInfo.InvariantCulture) ?? TimeframeToday;
        if (timeframeMode == TimeframeToday)
        {
            // Today mode resets both dates, so leaving and re-entering another mode later starts
            // from the current day.
            selectedStartDate = DateOnly.FromDateTime(DateTime.Today);
            selectedEndDate = selectedStartDate;
        }
        else
        {
            // Switching into date mode collapses the range to the start date, because only start
            // is shown and ResolveDateRange still uses the end date.
            if (timeframeMode == TimeframeDate || selectedEndDate < selectedStartDate)
            {
                selectedEndDate = selectedStartDate;
            }
        }

        await LoadLiveDashboardAsync();
    }

    /// <summary>
    /// Sets both ends to the chosen day. Unparsable input is ignored and no reload starts.
    /// </summary>
    private async Task HandleSingleDateChanged(ChangeEventArgs args)
    {
        if (TryReadDate(args.Value, out var date))
        {
            selectedStartDate = date;
            selectedEndDate = date;
            await LoadLiveDashboardAsync();
        }
    }

    /// <summary>
    /// Moving the start past the end pulls the end forward to the start, so the selected range is
    /// never reversed.
    /// </summary>
    private async Task HandleStartDateChanged(ChangeEventArgs args)
    {
        if (TryReadDate(args.Value, out var date))
        {
            selectedStartDate = date;
            if (selectedEndDate < selectedStartDate)
            {
                selectedEndDate = selectedStartDate;
            }

            await LoadLiveDashboardAsync();
        }
    }

    /// <summary>
    /// An end date earlier than the start is clamped to the start instead of being rejected.
    /// </summary>
    private async Task HandleEndDateChanged(ChangeEventArgs args)
    {
        if (TryReadDate(args.Value, out var date))
        {
            selectedEndDate = date < selectedStartDate ? selectedStartDate : date;
            await LoadLiveDashboardAsync();
        }
    }

    /// <summary>
    /// An empty or non-numeric value clears the selection, which returns the page to the
    /// organisation view.
    /// </summary>
    private async Task HandleLocationChanged(ChangeEventArgs args)
    {
        var raw = Convert.ToString(args.Value, System.Globalization.CultureInfo.InvariantCulture);
        selectedLocationId = int.TryParse(raw, System.Globalization.NumberStyles.Integer, System.Globalization.CultureInfo.InvariantCulture, out var parsed)
            ? parsed
            : null;
        await LoadLiveDashboardAsync();
    }

    /// <summary>
    /// Sets or clears the location directly. Null returns to the organisation view.
    /// </summary>
    private async Task SelectLocationAsync(int? locationId)
    {
        selectedLocationId = locationId;
        await LoadLiveDashboardAsync();
    }

    /// <summary>
    /// Convert.ToString turns a null value into an empty string, which fails to parse, so null
    /// input returns false.
    /// </summary>
    private static bool TryReadDate(object? value, out DateOnly date) =>
        DateOnly.TryParse(
            Convert.ToString(value, System.Globalization.CultureInfo.InvariantCulture),
            System.Globalization.CultureInfo.InvariantCulture,
            System.Globalization.DateTimeStyles.None,
            out date);

    /// <summary>
    /// Today mode reads the current date on every call, so a page left open past midnight loads the
    /// new day on its next reload. A reversed stored range collapses to the start day.
    /// </summary>
    private (DateOnly StartDate, DateOnly EndDate) ResolveDateRange()
    {
        if (timeframeMode == TimeframeToday)
        {
            var today = DateOnly.FromDateTime(DateTime.Today);
            return (today, today);
        }

        return selectedEndDate < selectedStartDate
            ? (selectedStartDate, selectedStartDate)
            : (selectedStartDate, selectedEndDate);
    }

    private async Task LoadLiveDashboardAsync()
    {
        // Only one load runs at a time. A change made while a load is in flight (new date,
        // location or organisation) is queued, and one more load runs when the current one ends.
        if (isLoadingLiveData)
        {
            reloadPending = true;
            return;
        }

        // The try/finally makes sure this flag is cleared even when the cache call throws.
        isLoadingLiveData = true;
        try
        {
            // The range and location are read when the load starts, so a queued follow-up load
            // uses the latest selections.
            var (startDate, endDate) = ResolveDateRange();
            var live = await HistoryCache.GetFarmOperationalDashboardAsync(OrganisationSelection.Current, startDate, endDate, selectedLocationId);
            snapshot = FarmOverviewSnapshot.FromLiveData(live, timeframeMode, selectedLocationId is null);
            // Options refresh only in the organisation view with at least one row. A
            // single-location load or an empty result leaves the previous list in place.
            if (live.Locations.Count > 0 && selectedLocationId is null)
            {
                locationOptions = live.Locations
                    .Select(location => new LocationOption(location.LocationId, location.LocationName))
                    .OrderBy(location => location.LocationName, StringComparer.OrdinalIgnoreCase)
                    .ToArray();
            }
        }
        catch (Exception ex)
        {
            // The range is resolved again because the try block's variables are out of scope here.
            // The dashboard from Empty goes through the same mapping, then `with` replaces only
            // the status and the message, and locationOptions is left as it was.
            var (startDate, endDate) = ResolveDateRange();
            snapshot = FarmOverviewSnapshot.FromLiveData(FarmOperationalDashboard.Empty(startDate, endDate, ex.Message, selectedLocationId), timeframeMode, selectedLocationId is null)
                with { OperatingStatus = "Not loaded", OperatingMessage = "The farm dashboard could not be loaded: " + ex.Message };
        }
        finally
        {
            // Must be cleared before the follow-up call below. Otherwise that call would see a
            // load in progress, set reloadPending again and return without loading.
            isLoadingLiveData = false;
            // Goes through InvokeAsync because loads can also start from the services' Changed
            // events.
            await InvokeAsync(StateHasChanged);
            if (reloadPending)
            {
                reloadPending = false;
                // Recursion continues only while further changes keep arriving during each load.
                await LoadLiveDashboardAsync();
            }
        }
    }

    /// <summary>
    /// Removes exactly the two handlers that OnInitialized added.
    /// </summary>
    public void Dispose()
    {
        OrganisationSelection.Changed -= HandleChanged;
        WorkspaceSession.Changed -= HandleChanged;
    }
}
