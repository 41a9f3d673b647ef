/*
 * Code-behind for a Blazor component that shows the local Picking history cache status for the
 * selected organisation and a chosen date range, starts a cache sync while polling its progress,
 * and refreshes a picker regression model over a training window the user types in. The report
 * context supplies the season start month, which shapes the range options, and the selected option
 * supplies the StartDate and EndDate passed to every status and sync call. When the organisation
 * changes, state is reset and the context, ranges and status reload in that order, and Dispose
 * removes that handler. The three busy flags feed CanStartSync and CanRefreshRegressionModel so
 * overlapping operations are refused.
 */
using System.Globalization;
using Microsoft.AspNetCore.Components;
using NorraRel.Dashboard.Components;
using NorraRel.Farm.Contracts;
using NorraRel.Services;
using Yummy.Types;

namespace NorraRel.Farm.Components.Picking;

public partial class PickingHistorySyncContent : ComponentBase, IDisposable
{
    [Inject]
    private OrganisationSelectionState OrganisationSelection { get; set; } = default!;

    [Inject]
    private IFarmReportContextQuery ReportContextQuery { get; set; } = default!;

    [Inject]
    private IPickingHistoryCache HistoryCache { get; set; } = default!;

    private FarmReportContext reportContext = FarmReportContext.Default;
    /// <summary>
    /// Built from the default season start month so SelectedRange has options to resolve before
    /// OnInitializedAsync finishes; it is rebuilt once the real context has loaded.
    /// </summary>
    private IReadOnlyList<HistoryRangeOption> rangeOptions = BuildRangeOptions(FarmReportContext.Default.SeasonStartMonth);
    private string selectedRangeKey = "current-season";
    /// <summary>
    /// The default training window runs from three years before the default end up to yesterday, in
    /// the same yyyy-MM-dd form that TryReadRegressionTrainingWindow parses back.
    /// </summary>
    private string regressionTrainingStartValue = FormatInputDate(DefaultRegressionTrainingStart());
    private string regressionTrainingEndValue = FormatInputDate(DefaultRegressionTrainingEnd());
    private PickingHistoryCacheStatus? status;
    private string? message;
    private string? regressionModelMessage;
    private PickerRegressionModelRefreshResult? regressionModelResult;
    private bool isLoadingStatus;
    private bool isSyncing;
    private bool isRefreshingRegressionModel;

    private int SeasonStartMonth => reportContext.SeasonStartMonth;
    private IReadOnlyList<HistoryRangeOption> RangeOptions => rangeOptions;
    /// <summary>
    /// An unknown key falls back to the first option; BuildRangeOptions always returns five
    /// options, so First has something to return.
    /// </summary>
    private HistoryRangeOption SelectedRange =>
        rangeOptions.FirstOrDefault(option => option.Key == selectedRangeKey) ??
        rangeOptions.First();
    private DateOnly StartDate => SelectedRange.StartDate;
    private DateOnly EndDate => SelectedRange.EndDate;
    private string DateRangeLabel => $"{StartDate:yyyy-MM-dd} to {EndDate:yyyy-MM-dd}";
    /// <summary>
    /// The null-coalescing check means status is known to be non-null before IsSyncRunning is read.
    /// </summary>
    private bool CanStartSync => (status?.IsAvailable ?? false) && !status.IsSyncRunning && !isLoadingStatus && !isSyncing && OrganisationSelection.Current is not null;
    private bool CanRefreshRegressionModel => OrganisationSelection.Current is not null && !isRefreshingRegressionModel && !isSyncing;
    /// <summary>
    /// For example, 37 cached of 120 sessions gives 30.833…, which rounds to 30.8; the result is
    /// capped at 100, and a zero total returns 0 instead of dividing by zero.
    /// </summary>
    private decimal ProgressPercent =>
        status is not null && status.TotalSessions > 0
            ? Math.Min(100m, Math.Round((decimal)status.CachedPerfSessions / status.TotalSessions * 100m, 1))
            : 0m;

    private string ProgressPercentLabel =>
        status is not null && status.TotalSessions > 0
            ? $"{ProgressPercent:0.#}%"
            : "Preparing";

    /// <summary>
    /// Width for the progress bar, with up to two decimals; 6% keeps a small visible bar while
    /// sessions are still being found.
    /// </summary>
    private string ProgressPercentStyle =>
        status is not null && status.TotalSessions > 0
            ? $"{ProgressPercent:0.##}%"
            : "6%";

    private string ProgressLabel =>
        status is not null && status.TotalSessions > 0
            ? $"{status.CachedPerfSessions} of {status.TotalSessions} sessions cached"
            : "Finding sessions";

    private string HeroCopy =>
        OrganisationSelection.Current is not null
            ? "Prepare a local season-scale analytical cache for consultant reports and trend charts."
            : "Select a Farm organisation before preparing local Picking history analysis.";

    /// <summary>
    /// The report context must load before the ranges are built because it supplies the season
    /// start month; the handler is attached before the first status load.
    /// </summary>
    protected override async Task OnInitializedAsync()
    {
        await LoadReportContextAsync();
        rangeOptions = BuildRangeOptions(SeasonStartMonth);
        selectedRangeKey = rangeOptions.First().Key;
        OrganisationSelection.Changed += HandleOrganisationChanged;
        await LoadStatusAsync();
    }

    private async Task SelectRangeAsync(HistoryRangeOption option)
    {
        selectedRangeKey = option.Key;
        // Clearing status makes CanStartSync false until the status for the new range arrives.
        status = null;
        message = null;
        await LoadStatusAsync();
    }

    private Task LoadStatusAsync() => LoadStatusAsync(showCheckingMessage: true);

    /// <summary>
    /// Does nothing, busy flag included, when no organisation is selected. In quiet mode the
    /// message is replaced only when the status carries non-blank text, so polling does not erase
    /// the current message. On failure the exception text becomes the message and the previous
    /// status is kept.
    /// </summary>
    private async Task LoadStatusAsync(bool showCheckingMessage)
    {
        if (OrganisationSelection.Current is null)
        {
            return;
        }

        isLoadingStatus = true;
        if (showCheckingMessage)
        {
            message = "Checking local Picking history cache status.";
        }

        try
        {
            status = await HistoryCache.GetStatusAsync(OrganisationSelection.Current, StartDate, EndDate);
            if (showCheckingMessage || !string.IsNullOrWhiteSpace(status.StatusMessage))
            {
                message = status.StatusMessage;
            }
        }
        catch (Exception ex)
        {
            message = ex.Message;
        }
        finally
        {
            isLoadingStatus = false;
        }
    }

    private async Task StartSyncAsync()
    {
        if (!CanStartSync)
        {
            return;
        }

        isSyncing = true;
        message = "Syncing Picking history. This may take a while for a season.";

        try
        {
            // The task is held rather than awaited so the loop below can poll status every 1.5
            // seconds and call StateHasChanged to re-render progress while the sync runs. The
            // options include perf sessions without rebuilding existing ones or re-downloading
            // picker values.
            var syncTask = HistoryCache.StartSyncAsync(
                OrganisationSelection.Current!,
                StartDate,
                EndDate,
                new PickingHistorySyncOptions(
                    IncludePerfSessions: true,
                    RebuildExistingPerfSessions: false,
                    RedownloadPerfPickerValues: false));

            while (!syncTask.IsCompleted)
            {
                await Task.Delay(1500);
                await LoadStatusAsync(showCheckingMessage: false);
                StateHasChanged();
            }

            // Awaiting the finished task rethrows any sync failure into the catch; a last quiet
            // reload then shows the final counts.
            await syncTask;
            await LoadStatusAsync(showCheckingMessage: false);
        }
        catch (Exception ex)
        {
            message = ex.Message;
        }
        finally
        {
            isSyncing = false;
        }
    }

    private async Task RefreshRegressionModelAsync()
    {
        if (!CanRefreshRegressionModel)
        {
            return;
        }

        // Invalid or reversed dates set a message and clear the previous result without calling
        // the cache.
        if (!TryReadRegressionTrainingWindow(out var trainingStart, out var trainingEnd, out var validationMessage))
        {
            regressionModelMessage = validationMessage;
            regressionModelResult = null;
            return;
        }

        isRefreshingRegressionModel = true;
        regressionModelMessage = "Refreshing picker regression model from cached historical picker facts.";
        regressionModelResult = null;

        try
        {
            regressionModelResult = await HistoryCache.RefreshPickerRegressionModelAsync(
                OrganisationSelection.Current!,
                trainingStart,
                trainingEnd);
            regressionModelMessage = regressionModelResult.StatusMessage;
        }
        catch (Exception ex)
        {
            regressionModelMessage = ex.Message;
            // A failed result is built from the exception so the UI shows the same result shape,
            // carrying the requested window and zero counts.
            regressionModelResult = new PickerRegressionModelRefreshResult(
                Succeeded: false,
                StatusMessage: ex.Message,
                ModelId: null,
                TrainingStart: trainingStart,
                TrainingEnd: trainingEnd,
                TrainingRowCount: 0,
                FeatureCount: 0,
                BlockCount: 0,
                BaselineBlockId: null,
                TrainedAt: null);
        }
        finally
        {
            isRefreshingRegressionModel = false;
        }
    }

    /// <summary>
    /// Editing either training date drops the shown result, which no longer matches the entered
    /// window; the message is kept.
    /// </summary>
    private void UpdateRegressionTrainingStart(ChangeEventArgs args)
    {
        regressionTrainingStartValue = args.Value?.ToString() ?? string.Empty;
        regressionModelResult = null;
    }

    private void UpdateRegressionTrainingEnd(ChangeEventArgs args)
    {
        regressionTrainingEndValue = args.Value?.ToString() ?? string.Empty;
        regressionModelResult = null;
    }

    private void HandleOrganisationChanged()
    {
        // InvokeAsync runs the reload on the component's renderer context; the returned task is
        // discarded, so errors inside it are not observed here.
        _ = InvokeAsync(async () =>
        {
            status = null;
            regressionModelResult = null;
            regressionModelMessage = null;
            await LoadReportContextAsync();
            rangeOptions = BuildRangeOptions(SeasonStartMonth);
            selectedRangeKey = rangeOptions.First().Key;
            await LoadStatusAsync();
            StateHasChanged();
        });
    }

    public void Dispose()
    {
        // Detaching stops the selection state from calling back into a disposed component.
        OrganisationSelection.Changed -= HandleOrganisationChanged;
    }

    private async Task LoadReportContextAsync()
    {
        try
        {
            // Any failure, including a null organisation rejected by the query, falls back to the
            // default context and its season start month.
            reportContext = await ReportContextQuery.GetAsync(
                OrganisationSelection.Current,
                DateOnly.FromDateTime(DateTime.Today));
        }
        catch
        {
            reportContext = FarmReportContext.Default;
        }
    }

    /// <summary>
    /// Uses the current culture, unlike FormatModelTrainedAt, which formats with the invariant
    /// culture.
    /// </summary>
    private static string FormatLastSynced(DateTimeOffset? value) =>
        value?.ToLocalTime().ToString("dd MMM HH:mm") ?? "Never";

    private static string FormatModelTrainedAt(DateTimeOffset? value) =>
        value?.ToLocalTime().ToString("dd MMM yyyy HH:mm", CultureInfo.InvariantCulture)
        ?? "Not trained";

    private static string FormatRange(DateOnly startDate, DateOnly endDate) =>
        $"{startDate:dd MMM yyyy} - {endDate:dd MMM yyyy}";

    private bool TryReadRegressionTrainingWindow(
        out DateOnly trainingStart,
        out DateOnly trainingEnd,
        out string? validationMessage)
    {
        // Only the exact yyyy-MM-dd form is accepted, the same form FormatInputDate writes.
        if (!DateOnly.TryParseExact(
            regressionTrainingStartValue,
            "yyyy-MM-dd",
            CultureInfo.InvariantCulture,
            DateTimeStyles.None,
            out trainingStart))
        {
            // The out parameter must be assigned before returning false.
            trainingEnd = default;
            validationMessage = "Choose a valid regression model training start date.";
            return false;
        }

        if (!DateOnly.TryParseExact(
            regressionTrainingEndValue,
            "yyyy-MM-dd",
            CultureInfo.InvariantCulture,
            DateTimeStyles.None,
            out trainingEnd))
        {
            validationMessage = "Choose a valid regression model training end date.";
            return false;
        }

        // Equal dates pass, giving a one-day training window.
        if (trainingEnd < trainingStart)
        {
            validationMessage = "The regression model training end date must be on or after the start date.";
            return false;
        }

        validationMessage = null;
        return true;
    }

    private static DateOnly DefaultRegressionTrainingEnd() =>
        DateOnly.FromDateTime(DateTime.Today).AddDays(-1);

    private static DateOnly DefaultRegressionTrainingStart() =>
        DefaultRegressionTrainingEnd().AddYears(-3);

    private static string FormatInputDate(DateOnly date) =>
        date.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture);

    /// <summary>
    /// Every range ends no later than yesterday. The current season and week are found from
    /// yesterday, so on the first day of a season or week the range still covers the period that
    /// just ended. Last 4 Weeks starts at the week three weeks before the current one, covering
    /// three full weeks plus the current partial week.
    /// </summary>
    private static IReadOnlyList<HistoryRangeOption> BuildRangeOptions(int seasonStartMonth)
    {
        var today = DateOnly.FromDateTime(DateTime.Today);
        var endDate = today.AddDays(-1);
        var currentSeason = YummySeason.FromDate(endDate, seasonStartMonth);
        var previousSeason = currentSeason.GetLastSeason();
        var currentWeek = YummyWeek.FromDate(endDate.ToDateTime(TimeOnly.MinValue));
        var previousWeek = currentWeek.GetLastWeek();
        var last4WeekStart = currentWeek.GetLastWeek().GetLastWeek().GetLastWeek();

        return
        [
            FromSeason("current-season", "Current Season", currentSeason, endDate),
            FromSeason("previous-season", "Previous Season", previousSeason, DateOnly.FromDateTime(previousSeason.EndDate)),
            FromWeek("current-week", "Current Week", currentWeek, endDate),
            FromWeek("last-week", "Last Week", previousWeek, DateOnly.FromDateTime(previousWeek.EndDate)),
            new HistoryRangeOption("last-four-weeks", "Last 4 Weeks", DateOnly.FromDateTime(last4WeekStart.StartDate), endDate)
        ];
    }

    /// <summary>
    /// The end is the earlier of the given end and the season's own end, so the current season
    /// stops at yesterday while the previous season runs to its full end.
    /// </summary>
    private static HistoryRangeOption FromSeason(
        string key,
        string label,
        YummySeason season,
        DateOnly endDate)
    {
        var start = DateOnly.FromDateTime(season.StartDate);
        var seasonEnd = DateOnly.FromDateTime(season.EndDate);
        return new HistoryRangeOption(
            key,
            $"{label} {season}",
            start,
            endDate < seasonEnd ? endDate : seasonEnd);
    }

    private static HistoryRangeOption FromWeek(
        string key,
        string label,
        YummyWeek week,
        DateOnly endDate)
    {
        var start = DateOnly.FromDateTime(week.StartDate);
        var weekEnd = DateOnly.FromDateTime(week.EndDate);
        return new HistoryRangeOption(
            key,
            $"{week}".Replace(" Week ", " W"),
            start,
            endDate < weekEnd ? endDate : weekEnd);
    }

    /// <summary>
    /// Key identifies the option for selection and is compared against selectedRangeKey; Label is
    /// the display text.
    /// </summary>
    private sealed record HistoryRangeOption(
        string Key,
        string Label,
        DateOnly StartDate,
        DateOnly EndDate);
}
