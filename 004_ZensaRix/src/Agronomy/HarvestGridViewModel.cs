/*
 * Loads one season's harvest production and fields, builds a per-day grid from them, filters it by
 * division and location, and exposes the grid, totals, weight stats, band freshness and warnings
 * for binding. RunQuery is the entry point, called on navigation, on a season change or when the
 * harvest model switches: it resets state, loads lookup lists and fields, reads a season window
 * from the block-unit or field-day model (falling back to a legacy query if that throws), renders,
 * and then refreshes the Today and Recent bands while queuing retries when a window is still
 * assembling. loadVersion is a shared token: each load or refresh takes a new number and every
 * await re-checks it, so results from a superseded run are dropped. Division and location choices
 * re-filter the cached full-season grid without querying again, and are saved per organisation
 * code in app config. Command availability depends on IsWorking, the refresh flag and loaded rows,
 * so raise() follows changes to these.
 */
using Dapplo.Microsoft.Extensions.Hosting.Wpf;
using Microsoft.Extensions.Logging;
using Prism.Commands;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Data;
using Yummy.Agronomy;
using Yummy.App;
using Yummy.Client.UI;
using Yummy.List;
using Yummy.Reporter;
using Yummy.Types;

namespace ZensaRix.Agronomy;

/// <summary>
/// Dispose detaches the handlers this class attaches to the season navigator and to both collection
/// views.
/// </summary>
public class HarvestGridViewModel : NavigationViewModelBase, IDisposable
{
    readonly IBlockQuery blockQuery;
    readonly IFieldQuery fieldQuery;
    readonly ILocationQuery locationQuery;
    readonly ICultivarQuery cultivarQuery;
    readonly IProductionQuery prodQuery;
    readonly IAppConfig appConfig;
    readonly IDivisionQuery divisionQuery;
    readonly FarmAppSettings farmApp;
    readonly ZensaRix.CommonViews.SeasonNavigatorViewModel seasonNavigator;
    /// <summary>
    /// Passed to the season navigator so it can build season ranges from this starting month.
    /// </summary>
    readonly int seasonStartMonth;

    /// <summary>
    /// Unfiltered grid for the whole season, newest day first; location and division changes filter
    /// this instead of querying again. It stays null until the first render, and both selection
    /// handlers return early while it is null.
    /// </summary>
    IEnumerable<PickedFieldsDay> fullSeasonProduction;
    /// <summary>
    /// Lookup lists loaded once by loadLists and reused for every later season.
    /// </summary>
    IEnumerable<Location> allLocations;
    IEnumerable<Division> allDivisions;
    IEnumerable<Field> seasonFields;
    IEnumerable<Cultivar> cultivars;
    /// <summary>
    /// Only one of these two windows is read, chosen by UseBlockUnitHarvestModel; RunQuery clears
    /// both before each load.
    /// </summary>
    HarvestSeasonWindowRead currentSeasonWindow;
    BlockUnitProductionSeasonWindowRead currentBlockUnitSeasonWindow;
    /// <summary>
    /// The filtered production, fields and totals that Production, Fields and Totals return.
    /// </summary>
    IEnumerable<PickedFieldsDay> selectedProduction;
    PickedFieldsDay selectedTotals;
    IEnumerable<Field> selectedFields;
    bool isDisposed;
    bool isRefreshingHarvest;
    bool useBlockUnitHarvestModel;
    /// <summary>
    /// Incremented by RunQuery and ExecuteRefreshHarvest; async work captures the value and stops
    /// once it no longer matches.
    /// </summary>
    int loadVersion;
    /// <summary>
    /// Retry counter picks the delay step in GetAssembledRetryDelay; the deadline stops queuing
    /// retries five minutes after a load starts.
    /// </summary>
    int harvestAssembledRetryCount;
    DateTimeOffset harvestAssembledRetryUntil;
    IDisposable locationSubscription;
    /// <summary>
    /// Backing lists for the Locations and Divisions views; the views' CurrentChanged handlers are
    /// detached while these are rebuilt.
    /// </summary>
    ObservableCollection<Location> locations;
    ObservableCollection<Division> divisions;

    /// <summary>
    /// Id -1 marks the first "All locations" entry; getSelectedLocations expands it to every other
    /// entry in the list.
    /// </summary>
    static readonly Location locationAll = new(-1, "All locations", null, null, null, null, null, false);
    /// <summary>
    /// Stands in for fields whose Location is null, so they can still be grouped and selected.
    /// filterProduction and filterFields both map a null location to this Id, so production rows
    /// and fields with an unknown location match this entry.
    /// </summary>
    static readonly Location locationUnknown = new(-10, "Unknown", null, null, null, null, null, false);

    /// <summary>
    /// Sets fixed values without any query services: a weight, a season navigator and eleven
    /// fields, with no commands or collection views created.
    /// </summary>
    public HarvestGridViewModel()
    {
        Kilograms = 3_000_000;
        seasonStartMonth = 1;
        seasonNavigator = new ZensaRix.CommonViews.SeasonNavigatorViewModel(seasonStartMonth);
        selectedFields = new List<Field>
        {
            new(2016, 1, null, null, 10000, null, 1, null),
            new(2016, 2, null, null, 10000, null, 1, null),
            new(2016, 3, null, null, 10000, null, 1, "Happy field"),
            new(2016, 4, null, null, 10000, null, 1, "Bleak field")
,           new(2016, 54, null, null, 10000, null, 1, "Field of dreams")
,           new(2016, 55, null, null, 10000, null, 1, null)
,           new(2016, 56, null, null, 10000, null, 1, null)
,           new(2016, 101, null, null, 10000, null, 1, null)
,           new(2016, 102, null, null, 10000, null, 1, null)
,           new(2016, 103, null, null, 10000, null, 1, null)
,           new(2016, 104, null, null, 10000, null, 1, null)
        };
        // "n/a" statuses so the band displays have a value before any load.
        SeasonStatus = EmptyBandStatus("Season");
        RecentStatus = EmptyBandStatus("Recent");
        TodayStatus = EmptyBandStatus("Today");
    }

    /// <summary>
    /// Stores the query services and settings, then wires the season navigator, commands and
    /// collection views; no data is loaded until OnNavigatedTo runs.
    /// </summary>
    public HarvestGridViewModel(IBlockQuery blockQuery, IFieldQuery fieldQuery, ILocationQuery locationQuery, IProductionQuery prodQuery, int seasonStartMonth, IAppConfig appConfig, FarmAppSettings farmApp, ICultivarQuery cultivarQuery, IDivisionQuery divisionQuery)
    {
        this.blockQuery = blockQuery;
        this.fieldQuery = fieldQuery;
        this.locationQuery = locationQuery;
        this.prodQuery = prodQuery;
        this.seasonStartMonth = seasonStartMonth;
        this.appConfig = appConfig;
        this.farmApp = farmApp;
        this.cultivarQuery = cultivarQuery;
        this.divisionQuery = divisionQuery;
        seasonNavigator = new ZensaRix.CommonViews.SeasonNavigatorViewModel(seasonStartMonth);
        // A change of SelectedSeason reruns the full query through
        // SeasonNavigator_PropertyChanged.
        seasonNavigator.PropertyChanged += SeasonNavigator_PropertyChanged;
        Kilograms = null;

        // Both field exports share one CanExecute, which needs a finished window with rows and a
        // non-empty filtered grid.
        ExportPickDaysReportCommand = new DelegateCommand(ExecuteExportPickDays, CanExecuteFieldExport);
        ExportWeeklyReportCommand = new DelegateCommand(ExecuteExportWeekly, CanExecuteFieldExport);
        ExportUnitReportCommand = new DelegateCommand(ExecuteExportUnitReport, CanExecuteUnitExport);
        RefreshHarvestCommand = new DelegateCommand(ExecuteRefreshHarvest, CanExecuteRefreshHarvest);
        SeasonStatus = EmptyBandStatus("Season");
        RecentStatus = EmptyBandStatus("Recent");
        TodayStatus = EmptyBandStatus("Today");
        locations = new();
        divisions = new();
        // The views wrap the private collections so selection (CurrentItem) can be bound and
        // tracked while the lists are cleared and refilled.
        Locations = new ListCollectionView(locations);
        Divisions = new ListCollectionView(divisions);
        Locations.CurrentChanged += Locations_CurrentChanged;
        Divisions.CurrentChanged += Divisions_CurrentChanged;

        // Sets the field directly so the setter's config write and RunQuery do not run during
        // construction.
        useBlockUnitHarvestModel = true;
    }


    /// <summary>
    /// These return the filtered state, replaced as a whole on each filter or render.
    /// </summary>
    public IEnumerable<PickedFieldsDay> Production => selectedProduction;
    public IEnumerable<Field> Fields => selectedFields;
    public PickedFieldsDay Totals => selectedTotals;

    /// <summary>
    /// Kilograms, Plants and GramsPerPlant are recalculated together by updateStats.
    /// </summary>
    public double? Kilograms { get; private set; }
    public int? Plants { get; private set; }
    public double? GramsPerPlant { get; private set; }
    public string HarvestFreshness { get; private set; }
    public HarvestBandStatus SeasonStatus { get; private set; }
    public HarvestBandStatus RecentStatus { get; private set; }
    public HarvestBandStatus TodayStatus { get; private set; }
    public string HarvestWarningSummary { get; private set; }
    public string HarvestWarningDetail { get; private set; }
    public bool HasHarvestWarning { get; private set; }
    /// <summary>
    /// Switching the model saves the choice under a key per organisation code and reloads, because
    /// each model keeps its own window field.
    /// </summary>
    public bool UseBlockUnitHarvestModel
    {
        get => useBlockUnitHarvestModel;
        set
        {
            if (useBlockUnitHarvestModel == value)
                return;
            useBlockUnitHarvestModel = value;
            // Org is asserted non-null here; the key combines a fixed prefix with the organisation
            // code.
            appConfig.Set($"harvestUseBlockUnitModel{farmApp.Org!.Code}", value);
            appConfig.Save();
            OnPropertyChanged(nameof(UseBlockUnitHarvestModel));
            OnPropertyChanged(nameof(HarvestEngineLabel));
            RunQuery();
        }
    }
    /// <summary>
    /// Display name of the active model, also used in the render log line.
    /// </summary>
    public string HarvestEngineLabel => UseBlockUnitHarvestModel ? "Block units" : "Field days";
    /// <summary>
    /// Setting this re-evaluates command availability, since RefreshHarvestCommand is disabled
    /// while a refresh runs.
    /// </summary>
    public bool IsRefreshingHarvest
    {
        get => isRefreshingHarvest;
        private set
        {
            isRefreshingHarvest = value;
            OnPropertyChanged(nameof(IsRefreshingHarvest));
            raise();
        }
    }
    public ZensaRix.CommonViews.SeasonNavigatorViewModel SeasonNavigator => seasonNavigator;
    public ListCollectionView Locations { get; private set; }
    public ListCollectionView Divisions { get; private set; }
    public DelegateCommand ExportPickDaysReportCommand { get; private set; }
    public DelegateCommand ExportWeeklyReportCommand { get; private set; }
    public DelegateCommand ExportUnitReportCommand { get; private set; }
    public DelegateCommand RefreshHarvestCommand { get; private set; }



    /// <summary>
    /// selectedProduction is kept newest first, so the export re-sorts it oldest first.
    /// </summary>
    private async void ExecuteExportPickDays()
    {
        var data = selectedProduction.OrderBy(a => a.WorkDate);
        // The preferred name carries the season start year and the current local time to the
        // minute.
        var filename = $"Field kgs daily {seasonNavigator.SelectedSeason.SeasonStartDate.Year} {DateTime.Now:yyyy-MM-dd HH:mm}.csv";
        await reportKgs(data, filename);
    }
    private async void ExecuteGpp()
    {
        var data = selectedProduction.OrderBy(a => a.WorkDate);
        var filename = $"GramsPerPlantDaily_{seasonNavigator.SelectedSeason.SeasonStartDate.Year}_{DateTime.Today:yyyy-MM-dd}.xlsx";
        await reportGpp(data, filename);
    }
    private async void ExecuteExportWeekly()
    {
        // Daily rows are grouped into weeks first, then ordered oldest first for the file.
        var data = Yummy.Alg.Agronomy.GroupPickedFieldsIntoWeeks(selectedProduction).OrderBy(a => a.WorkDate);
        var filename = $"Field kgs weekly {seasonNavigator.SelectedSeason.SeasonStartDate.Year} {DateTime.Now:yyyy-MM-dd HH:mm}.csv";
        await reportKgs(data, filename);
    }
    /// <summary>
    /// Marks the navigator as working so every command is disabled during the export; the finally
    /// block clears it even when there is no data.
    /// </summary>
    private async void ExecuteExportUnitReport()
    {
        seasonNavigator.IsWorking = true;
        raise();
        try
        {
            var data = GetCurrentBlockUnitProductionRows().ToList();
            // With no block-unit rows no file is written, but the finally block still runs.
            if (!data.Any())
                return;
            var filename = $"Unit report {seasonNavigator.SelectedSeason.SeasonStartDate.Year} {DateTime.Now:yyyy-MM-dd HH:mm}.csv";
            await reportUnitProduction(data, filename);
        }
        finally
        {
            seasonNavigator.IsWorking = false;
            raise();
        }
    }
    private async void ExecuteWeeklyGpp()
    {
        var data = Yummy.Alg.Agronomy.GroupPickedFieldsIntoWeeks(selectedProduction).OrderBy(a => a.WorkDate);
        var filename = $"GramsPerPlantWeekly_{seasonNavigator.SelectedSeason.SeasonStartDate.Year}_{DateTime.Today:yyyy-MM-dd}.xlsx";
        await reportGpp(data, filename);
    }
    /// <summary>
    /// The unit export looks at the block-unit window's rows directly, so it is enabled only when
    /// that window is loaded with rows.
    /// </summary>
    bool CanExecuteFieldExport() => !SeasonNavigator.IsWorking && HarvestSeasonReportReady() && selectedProduction?.Any() == true;
    bool CanExecuteUnitExport() => !SeasonNavigator.IsWorking && HarvestSeasonReportReady() && currentBlockUnitSeasonWindow?.Rows.Any() == true;
    bool CanExecuteRefreshHarvest() => !SeasonNavigator.IsWorking && !IsRefreshingHarvest && HasCurrentHarvestWindow();

    private async void ExecuteRefreshHarvest()
    {
        // Taking a new version cancels any retry or band refresh still in flight from an earlier
        // load or refresh, so a retry is queued again afterwards when the window still needs one.
        var version = ++loadVersion;
        await RefreshHarvestBandsAsync(version);
        // The retry is queued only if no newer load or refresh started while the bands were
        // refreshing.
        if (version == loadVersion)
            QueueAssembledHarvestRetryIfNeeded(version);
    }

    /// <summary>
    /// Writes the kilogram report through the reporter and opens the resulting file; an exception
    /// is logged and then nothing is opened.
    /// </summary>
    private async Task reportKgs(IEnumerable<PickedFieldsDay> data, string preferredFilename)
    {
        var outputFolder = farmApp.OutputFolder;
        string? file = null;
        try
        {
            file = await (await AgronomyReporter.Create(farmApp.OutputFolder, farmApp.Logger)).FieldKgs(data, preferredFilename);
        }
        catch (Exception ex)
        {
            farmApp.Logger.Error(ex);
        }

        if (file != null && File.Exists(file))
            Process.Start(new ProcessStartInfo(file) { UseShellExecute = true });
    }
    private async Task reportGpp(IEnumerable<PickedFieldsDay> data, string preferredFilename)
    {
        var outputFolder = farmApp.OutputFolder;

        string? file = null;
        try
        {
            // Writes the weekly grams-per-plant workbook into the output folder and returns its
            // path.
            file = await ReportProduction.GenerateWeeklyFields(data, preferredFilename, outputFolder);
        }
        catch (Exception)
        {
        }

        if (file != null && File.Exists(file))
            Process.Start(new ProcessStartInfo(file) { UseShellExecute = true });
    }
    /// <summary>
    /// Writes the block-unit CSV and opens it; an exception is logged and then nothing is opened.
    /// </summary>
    private async Task reportUnitProduction(IEnumerable<BlockUnitProductionDay> data, string preferredFilename)
    {
        var outputFolder = farmApp.OutputFolder;
        string? file = null;
        try
        {
            file = await ReportProduction.GenerateBlockUnitCsv(data, preferredFilename, outputFolder);
        }
        catch (Exception ex)
        {
            farmApp.Logger.Error(ex);
        }
        if (file != null && File.Exists(file))
            Process.Start(new ProcessStartInfo(file) { UseShellExecute = true });
    }

    /// <summary>
    /// Called by the framework when the VM is shown. Run the query here.
    /// </summary>
    public override async void OnNavigatedTo()
    {
        // The base call runs first, then the full reload starts without being awaited.
        base.OnNavigatedTo();
        RunQuery();
    }

    /// <summary>
    /// Full reload of the selected season. Exceptions are caught here because the method is async
    /// void, and each await is followed by a version check so an older run stops quietly once a
    /// newer one has started.
    /// </summary>
    async void RunQuery()
    {
        seasonNavigator.IsWorking = true;
        var version = ++loadVersion;
        try
        {
            var season = seasonNavigator.SelectedSeason;
            // Clearing the grid, stats and warnings before any await keeps the previous season's
            // data off the screen while the new one loads.
            selectedProduction = new List<PickedFieldsDay>();
            selectedFields = new List<Field>();
            selectedTotals = null;
            currentSeasonWindow = null;
            currentBlockUnitSeasonWindow = null;
            harvestAssembledRetryCount = 0;
            // Retries of an assembling window stop being queued five minutes after this load
            // begins.
            harvestAssembledRetryUntil = DateTimeOffset.Now.AddMinutes(5);
            HarvestWarningSummary = null;
            HarvestWarningDetail = null;
            HasHarvestWarning = false;
            SeasonStatus = EmptyBandStatus("Season");
            RecentStatus = EmptyBandStatus("Recent");
            TodayStatus = EmptyBandStatus("Today");
            OnPropertyChanged(nameof(Totals));
            OnPropertyChanged(nameof(Production));
            OnPropertyChanged(nameof(Fields));
            OnHarvestStatusChanged();
            updateStats();
            raise();

            // Locations, cultivars and divisions must be present before fields are named and
            // selectors are built.
            await loadLists();

            // Ordering by location and name decides which field removeDuplicateFieldNumbers keeps
            // when two share a number.
            var qry = (await fieldQuery.GetFieldsAsync(season)).OrderBy(f => f.Location).ThenBy(a => a.DisplayName);
            if (version != loadVersion)
                return;
            seasonFields = removeDuplicateFieldNumbers(qry).ToList();
            // Each field is given its cultivar name from the cached cultivar list.
            foreach (var f in seasonFields)
                f.NameCultivar(cultivars);

            // A failure reading the season window is logged and replaced by the legacy full-season
            // query; any failure after that reaches the outer catch.
            try
            {
                if (UseBlockUnitHarvestModel)
                {
                    var window = await prodQuery.GetBlockUnitProductionSeasonWindowAsync(season);
                    if (version != loadVersion)
                        return;
                    currentBlockUnitSeasonWindow = window;
                }
                else
                {
                    var window = await prodQuery.GetHarvestSeasonWindowAsync(season);
                    if (version != loadVersion)
                        return;
                    currentSeasonWindow = window;
                }
                UpdateHarvestStatuses();
            }
            catch (Exception ex)
            {
                farmApp.Logger.Error(ex);
                if (version != loadVersion)
                    return;
                await LoadLegacyHarvestFallbackAsync(season);
                if (version != loadVersion)
                    return;
                UpdateHarvestStatuses();
            }

            // resetSelectors rebuilds the division and location lists from the newly loaded data.
            RenderCurrentSeasonWindow(season, resetSelectors: true);
            // A retry is queued first and the band refresh runs in the background; both carry this
            // version, so a newer load cancels them.
            QueueAssembledHarvestRetryIfNeeded(version);
            _ = RefreshHarvestBandsAsync(version);
        }
        catch (Exception ex)
        {
            // Any other failure is shown as the warning and the freshness text instead of leaving
            // the screen blank.
            farmApp.Logger.Error(ex);
            HarvestFreshness = $"Harvest load failed: {ex.Message}";
            HarvestWarningSummary = "Harvest load failed";
            HarvestWarningDetail = ex.Message;
            HasHarvestWarning = true;
            OnHarvestStatusChanged();
        }
        finally
        {
            // A newer load has already set IsWorking and is still running, so only the current run
            // may clear it.
            if (version == loadVersion)
                seasonNavigator.IsWorking = false;
            raise();
        }
    }

    /// <summary>
    /// Refreshes the Today band and then the Recent band one after the other. The closing status
    /// update runs only if both succeeded and the version is still current, because
    /// UpdateHarvestStatuses would replace a failure warning set by RefreshHarvestBandAsync.
    /// </summary>
    async Task RefreshHarvestBandsAsync(int version)
    {
        if (!HasCurrentHarvestWindow())
            return;

        // While this flag is set, UpdateHarvestStatuses shows "Refreshing harvest data" unless the
        // window is assembling.
        IsRefreshingHarvest = true;
        UpdateHarvestStatuses();

        var refreshSucceeded = true;
        try
        {
            refreshSucceeded &= await RefreshHarvestBandAsync(SeasonWindowBandKind.HotToday, version);
            refreshSucceeded &= await RefreshHarvestBandAsync(SeasonWindowBandKind.WarmRecent, version);
        }
        finally
        {
            IsRefreshingHarvest = false;
            if (refreshSucceeded && version == loadVersion)
                UpdateHarvestStatuses();
        }
    }

    /// <summary>
    /// Schedules another read only when the window has metadata, is not Fresh, still has no rows
    /// and the five-minute deadline has not passed; each retry calls this again, which forms a
    /// chain.
    /// </summary>
    void QueueAssembledHarvestRetryIfNeeded(int version)
    {
        var metadata = GetCurrentHarvestMetadata();
        if (metadata == null)
            return;
        if (metadata.Status == HarvestSeasonWindowReadStatus.Fresh)
            return;
        if (CurrentHarvestRowsAny())
            return;
        if (DateTimeOffset.Now >= harvestAssembledRetryUntil)
            return;

        // The count rises with each retry so later retries wait longer.
        harvestAssembledRetryCount++;
        _ = RetryAssembledHarvestAsync(version, harvestAssembledRetryCount);
    }

    /// <summary>
    /// After the delay, reads the whole window again, re-renders with selectors rebuilt and queues
    /// the next retry if needed. Errors are logged and end the chain.
    /// </summary>
    async Task RetryAssembledHarvestAsync(int version, int retryNumber)
    {
        // The delay is based on the metadata as it is when the retry is scheduled.
        await Task.Delay(GetAssembledRetryDelay(retryNumber, GetCurrentHarvestMetadata()));
        if (version != loadVersion)
            return;

        try
        {
            var season = seasonNavigator.SelectedSeason;
            if (UseBlockUnitHarvestModel)
            {
                var refreshed = await prodQuery.GetBlockUnitProductionSeasonWindowAsync(season);
                if (version != loadVersion)
                    return;
                currentBlockUnitSeasonWindow = refreshed;
            }
            else
            {
                var refreshed = await prodQuery.GetHarvestSeasonWindowAsync(season);
                if (version != loadVersion)
                    return;
                currentSeasonWindow = refreshed;
            }

            if (version != loadVersion)
                return;

            UpdateHarvestStatuses();
            RenderCurrentSeasonWindow(season, resetSelectors: true);
            QueueAssembledHarvestRetryIfNeeded(version);
        }
        catch (Exception ex)
        {
            farmApp.Logger.Error(ex);
        }
    }

    /// <summary>
    /// A server-recommended poll interval is clamped to 1–30 seconds, so 45 gives 30. Without one,
    /// retries 1–10 wait 2 s, 11–18 wait 5 s, 19–30 wait 10 s and later ones 20 s; the first ten
    /// retries therefore take about 20 seconds.
    /// </summary>
    static TimeSpan GetAssembledRetryDelay(int retryNumber, HarvestSeasonWindowMetadata metadata)
    {
        var pollSeconds = metadata?.Progress?.RecommendedPollSeconds;
        if (pollSeconds is > 0)
            return TimeSpan.FromSeconds(Math.Max(1, Math.Min(30, pollSeconds.Value)));

        if (retryNumber <= 10)
            return TimeSpan.FromSeconds(2);
        if (retryNumber <= 18)
            return TimeSpan.FromSeconds(5);
        if (retryNumber <= 30)
            return TimeSpan.FromSeconds(10);
        return TimeSpan.FromSeconds(20);
    }

    /// <summary>
    /// A window with no metadata counts as ready once it has rows; an Assembling window is never
    /// ready.
    /// </summary>
    bool HarvestSeasonReportReady()
    {
        var metadata = GetCurrentHarvestMetadata();
        return (metadata == null || metadata.Status != HarvestSeasonWindowReadStatus.Assembling)
            && CurrentHarvestRowsAny();
    }

    /// <summary>
    /// Reloads one band with refresh requested and splices it into the current window. It returns
    /// true when skipped or superseded, so only an exception counts as failure and leaves a warning
    /// naming the band.
    /// </summary>
    async Task<bool> RefreshHarvestBandAsync(SeasonWindowBandKind kind, int version)
    {
        if (version != loadVersion || !HasCurrentHarvestWindow())
            return true;

        // Shows this band as refreshing until the finally block clears it.
        MarkBandRefreshing(kind, true);
        try
        {
            var season = seasonNavigator.SelectedSeason;
            if (UseBlockUnitHarvestModel)
            {
                var band = await prodQuery.GetBlockUnitProductionSeasonWindowBandAsync(season, kind, refresh: true);
                if (version != loadVersion)
                    return true;
                // ReplaceBand reads the current window, which HasCurrentHarvestWindow checked
                // above.
                currentBlockUnitSeasonWindow = ReplaceBand(currentBlockUnitSeasonWindow, band);
            }
            else
            {
                var band = await prodQuery.GetHarvestSeasonWindowBandAsync(season, kind, refresh: true);
                if (version != loadVersion)
                    return true;
                currentSeasonWindow = ReplaceBand(currentSeasonWindow, band);
            }
            UpdateHarvestStatuses();
            // The current division and location selection is kept so a band refresh does not reset
            // what the user picked.
            RenderCurrentSeasonWindow(season, resetSelectors: false);
            return true;
        }
        catch (Exception ex)
        {
            farmApp.Logger.Error(ex);
            HarvestWarningSummary = $"{GetBandLabel(kind)} refresh failed";
            HarvestWarningDetail = ex.Message;
            HasHarvestWarning = true;
            OnHarvestStatusChanged();
            return false;
        }
        finally
        {
            // Rebuilds the band status without the refreshing flag, whether the refresh worked or
            // not.
            MarkBandRefreshing(kind, false);
        }
    }

    /// <summary>
    /// Converts the current window's rows into field-day rows, turns them into the per-day grid
    /// over the season's fields (newest first), optionally rebuilds the selectors, then applies the
    /// division and location filters and refreshes totals and stats.
    /// </summary>
    void RenderCurrentSeasonWindow(YummySeason season, bool resetSelectors)
    {
        var rows = GetCurrentFieldProductionRows(season).ToList();
        farmApp.Logger.Info("Harvest {0} season window loaded {1} field-day rows for {2}", HarvestEngineLabel, rows.Count, season);
        var full = new List<PickedFieldsDay>(Yummy.Alg.Agronomy.FieldProductionDaysToGrid(rows, seasonFields.ToArray(), season)
            .OrderByDescending(a => a.WorkDate));
        farmApp.Logger.Info("Harvest grid transformed {0} production days for {1}", full.Count, season);
        fullSeasonProduction = full;

        // Divisions are rebuilt first because the list of locations depends on the selected
        // division.
        if (resetSelectors)
        {
            processDivisions();
            var div = getSelectedDivision();
            var seasLocs = getSeasonPickLocations(seasonFields, allLocations, div, cultivars);
            setupLocations(seasLocs);
        }


        var locs = getSelectedLocations();
        var division = getSelectedDivision();
        // With no division, for example when no field has picked kilograms this season, the grid
        // and field list are emptied.
        if (division == null)
        {
            selectedFields = new List<Field>();
            selectedProduction = new List<PickedFieldsDay>();
        }
        else
        {
            selectedFields = filterFields(locs, seasonFields, division, cultivars);
            selectedProduction = filterProduction(locs, fullSeasonProduction, division, cultivars);
            // Scores are set on the filtered production each time it is replaced.
            PickedField.SetProductionScores(selectedProduction);
        }
        OnPropertyChanged(nameof(Fields));
        OnPropertyChanged(nameof(Production));

        selectedTotals = getTotals(selectedProduction);
        OnPropertyChanged(nameof(Totals));

        updateStats();
    }

    /// <summary>
    /// Puts a full-season legacy query into the same window shape: one Season band covering the
    /// season holds every row, and the Recent and Today bands are empty with a start later than
    /// their end.
    /// </summary>
    async Task LoadLegacyHarvestFallbackAsync(YummySeason season)
    {
        var loadedAt = DateTimeOffset.Now;
        // Reads the current version rather than taking a new one, so a load started during this
        // query makes its result be dropped.
        var version = loadVersion;
        if (UseBlockUnitHarvestModel)
        {
            var rows = (await prodQuery.GetBlockUnitProductionAsync(season)).ToList();
            if (version != loadVersion)
                return;
            var coldHistory = new BlockUnitProductionSeasonWindowBand(SeasonWindowBandKind.ColdHistory, season.StartDate, season.EndDate, loadedAt, rows);
            var warmRecent = new BlockUnitProductionSeasonWindowBand(SeasonWindowBandKind.WarmRecent, DateTime.MaxValue, DateTime.MinValue, loadedAt, Array.Empty<BlockUnitProductionDay>());
            var hotToday = new BlockUnitProductionSeasonWindowBand(SeasonWindowBandKind.HotToday, DateTime.MaxValue, DateTime.MinValue, loadedAt, Array.Empty<BlockUnitProductionDay>());
            currentBlockUnitSeasonWindow = new BlockUnitProductionSeasonWindowRead(season.StartDate, season.EndDate, loadedAt, coldHistory, warmRecent, hotToday, new[] { "Loaded legacy block-unit season query." });
            HarvestFreshness = "Harvest freshness unavailable; loaded legacy block-unit season query.";
            farmApp.Logger.Info("Harvest legacy block-unit production loaded {0} rows for {1}", rows.Count, season);
            return;
        }

        var fallbackRows = (await prodQuery.GetFieldProductionAsync(season)).ToList();
        if (version != loadVersion)
            return;
        var cold = new HarvestSeasonWindowBand(SeasonWindowBandKind.ColdHistory, season.StartDate, season.EndDate, loadedAt, fallbackRows);
        var warm = new HarvestSeasonWindowBand(SeasonWindowBandKind.WarmRecent, DateTime.MaxValue, DateTime.MinValue, loadedAt, Array.Empty<FieldProductionDay>());
        var hot = new HarvestSeasonWindowBand(SeasonWindowBandKind.HotToday, DateTime.MaxValue, DateTime.MinValue, loadedAt, Array.Empty<FieldProductionDay>());
        currentSeasonWindow = new HarvestSeasonWindowRead(season.StartDate, season.EndDate, loadedAt, cold, warm, hot, new[] { "Loaded legacy season query." });
        HarvestFreshness = "Harvest freshness unavailable; loaded legacy season query.";
        farmApp.Logger.Info("Harvest legacy production loaded {0} rows for {1}", fallbackRows.Count, season);
    }

    /// <summary>
    /// Keeps the first field for each field number and keeps the input order; for numbers 5, 7, 5
    /// it returns the first 5 and the 7.
    /// </summary>
    IEnumerable<Field> removeDuplicateFieldNumbers(IEnumerable<Field> fields)
    {
        var nums = new List<int>();
        var res = new List<Field>();
        foreach (var f in fields)
        {
            if (!nums.Contains(f.FieldNumber))
            {
                nums.Add(f.FieldNumber);
                res.Add(f);
            }
        }
        return res;
    }

    /// <summary>
    /// Each list is queried only while it is still null, so later seasons reuse what was loaded.
    /// </summary>
    async Task loadLists()
    {
        if (allLocations == null)
        {
            var tempLocs = await locationQuery.GetAllAsync();
            allLocations = tempLocs.OrderBy(l => l.LocationName);
        }
        if (cultivars == null)
            cultivars = await cultivarQuery.GetAllAsync();
        if (allDivisions == null)
            allDivisions = (await divisionQuery.GetAllAsync()).ToList();
    }

    /// <summary>
    /// Rebuilds the division list from the cultivars of fields with picked kilograms this season,
    /// then selects the saved division or the first one. The handler is detached so clearing and
    /// reselecting does not rebuild locations or overwrite the saved preference.
    /// </summary>
    void processDivisions()
    {
        Divisions.CurrentChanged -= Divisions_CurrentChanged;
        divisions.Clear();

        // Get divisions
        if (fullSeasonProduction.Any() && fullSeasonProduction.First().PickFields.Any())
        {
            var allProductionFields = getTotals(fullSeasonProduction).PickFields.Where(a => a.PickedKgs > 0).Select(a => a.Field);
            var cultivarGuids = allProductionFields.Select(f => f.CultivarId).Distinct().ToList();
            foreach (var div in cultivars.Where(c => cultivarGuids.Contains(c.CultivarGuid)).Select(a => a.DivisionCode).Distinct().ToList())
                divisions.Add(allDivisions.First(d => d.DivisionCode == div));

            var pref = readDivisionPreference();
            if (pref != null && divisions.Any(d => d.DivisionCode == pref))
            {
                var prefDivision = divisions.FirstOrDefault(d => d.DivisionCode == pref);
                if (prefDivision != null)
                    Divisions.MoveCurrentTo(prefDivision);
            }
            else if (divisions.Any())
                Divisions.MoveCurrentToFirst();
        }
        Divisions.CurrentChanged += Divisions_CurrentChanged;
    }

    /// <summary>
    /// Falls back to the first division when the view has no current item; returns null only when
    /// the list is empty.
    /// </summary>
    Division getSelectedDivision()
    {
        var ret = Divisions.CurrentItem as Division;
        ret ??= divisions.FirstOrDefault();
        return ret;
    }
    /// <summary>
    /// "All locations" or no selection gives every real location in the list; otherwise it gives
    /// the one selected location.
    /// </summary>
    Location[] getSelectedLocations()
    {
        var loc = Locations.CurrentItem as Location;
        if (loc == null || loc.Id == locationAll.Id)
            return locations.Where(a => a != locationAll).ToArray();
        return new[] { loc };
    }

    /// <summary>
    /// Refills the location list with "All locations" first and then restores the saved Id. A
    /// missing preference or an Id that is no longer listed selects "All locations"; the handler is
    /// detached while this happens.
    /// </summary>
    void setupLocations(Location[] seasonLocs)
    {
        Locations.CurrentChanged -= Locations_CurrentChanged;
        locations.Clear();
        locations.Add(locationAll);
        foreach (var loc in seasonLocs)
            locations.Add(loc);
        var pref = readLocationPreference();
        // A null preference is matched against -1, which selects the "All locations" entry.
        var select = locations.FirstOrDefault(a => a.Id == (pref ?? locationAll.Id)) ?? locationAll;
        Locations.MoveCurrentTo(select);
        Locations.CurrentChanged += Locations_CurrentChanged;
    }

    /// <summary>
    /// Location and division preferences are stored under keys that include the organisation code,
    /// one per organisation.
    /// </summary>
    int? readLocationPreference() => appConfig.GetInt32($"agronomySelectedLocation{farmApp.Org!.Code}");
    void saveLocationPreferences(int? setting)
    {
        appConfig.Set($"agronomySelectedLocation{farmApp.Org!.Code}", setting);
        appConfig.Save();
    }

    string? readDivisionPreference() => appConfig.Get($"agronomySelectedDivision{farmApp.Org!.Code}");
    void saveDivisionPreferences(string setting)
    {
        appConfig.Set($"agronomySelectedDivision{farmApp.Org!.Code}", setting);
        appConfig.Save();
    }


    /// <summary>
    /// Go thru fields and get locations that have production in the season
    /// </summary>
    static Location[] getSeasonPickLocations(IEnumerable<Field> seasonFields, IEnumerable<Location> allLoc, Division division, IEnumerable<Cultivar> cultivars)
    {
        // Adds a field's location Id when the field's cultivar belongs to the division, mapping a
        // null location to -10. Unknown is appended to the known locations, so it shows only if
        // such a field exists; First throws for a CultivarId missing from the cultivar list.
        if (division == null)
            return Array.Empty<Location>();

        var activeIds = new List<int>();
        foreach (var f in seasonFields)
        {
            if (!activeIds.Contains(f.Location ?? locationUnknown.Id))
                if (f.CultivarId != null && cultivars.First(c => c.CultivarGuid == f.CultivarId).DivisionCode == division.DivisionCode)
                    activeIds.Add(f.Location ?? locationUnknown.Id);
        }
        return allLoc.Union(new[] { locationUnknown }).Where(a => activeIds.Contains(a.Id)).ToArray();
    }

    /// <summary>
    /// Keeps, for each day, the pick fields in the selected locations whose cultivar is in the
    /// division. A day is kept only if at least one of those fields WasPicked, so days with nothing
    /// picked in the selection are left out.
    /// </summary>
    static IEnumerable<PickedFieldsDay> filterProduction(Location[] selectedLocs, IEnumerable<PickedFieldsDay> fullProd, Division division, IEnumerable<Cultivar> cultivars)
    {
        var locIds = selectedLocs.Select(a => a.Id).ToArray();
        var ret = new List<PickedFieldsDay>();

        foreach (var day in fullProd)
        {
            var pickFields = day.PickFields.Where(a => locIds.Contains(a.Field.Location ?? locationUnknown.Id)
                                                    && a.Field.CultivarId != null
                                                    && cultivars.First(c => c.CultivarGuid == a.Field.CultivarId).DivisionCode == division.DivisionCode).ToArray();
            if (pickFields.Any(pf => pf.WasPicked))
            {
                var temp = new PickedFieldsDay(day.WorkDate, pickFields);
                ret.Add(temp);
            }
        }
        return ret;
    }

    /// <summary>
    /// Uses the same location, cultivar and division test as filterProduction, so the field list
    /// and the grid columns stay consistent.
    /// </summary>
    static Field[] filterFields(Location[] selectedLocs, IEnumerable<Field> seasonFields, Division division, IEnumerable<Cultivar> cultivars)
    {
        var locIds = selectedLocs.Select(a => a.Id).ToArray();
        return seasonFields.Where(f => locIds.Contains(f.Location ?? locationUnknown.Id)
                        && f.CultivarId != null
                        && cultivars.First(c => c.CultivarGuid == f.CultivarId).DivisionCode == division.DivisionCode).ToArray();
    }

    /// <summary>
    /// Grams per plant is kilograms × 1000 ÷ plants, so 250 kg over 5,000 plants gives 50 g. A
    /// total of zero plants gives null, and fields without a plant count add zero.
    /// </summary>
    void updateStats()
    {
        Kilograms = selectedProduction.Sum(a => a.PickedKgs);
        OnPropertyChanged(nameof(Kilograms));
        Plants = selectedFields.Sum(a => a.NumPlants ?? 0);
        OnPropertyChanged(nameof(Plants));
        GramsPerPlant = Plants == 0 ? null : (Kilograms ?? 0) * 1000 / Plants;
        OnPropertyChanged(nameof(GramsPerPlant));
    }

    /// <summary>
    /// These three helpers read whichever window the active model uses.
    /// </summary>
    bool HasCurrentHarvestWindow() =>
        UseBlockUnitHarvestModel ? currentBlockUnitSeasonWindow != null : currentSeasonWindow != null;

    HarvestSeasonWindowMetadata GetCurrentHarvestMetadata() =>
        UseBlockUnitHarvestModel ? currentBlockUnitSeasonWindow?.Metadata : currentSeasonWindow?.Metadata;

    bool CurrentHarvestRowsAny() =>
        UseBlockUnitHarvestModel
            ? currentBlockUnitSeasonWindow?.Rows.Any() == true
            : currentSeasonWindow?.Rows.Any() == true;

    /// <summary>
    /// Block-unit rows are folded into field-day rows so both models feed the same grid code.
    /// </summary>
    IEnumerable<FieldProductionDay> GetCurrentFieldProductionRows(YummySeason season)
    {
        return UseBlockUnitHarvestModel
            ? BlockUnitRowsToFieldProductionDays(currentBlockUnitSeasonWindow?.Rows ?? Enumerable.Empty<BlockUnitProductionDay>())
            : currentSeasonWindow?.Rows ?? Enumerable.Empty<FieldProductionDay>();
    }

    IEnumerable<BlockUnitProductionDay> GetCurrentBlockUnitProductionRows()
    {
        return currentBlockUnitSeasonWindow?.Rows ?? Enumerable.Empty<BlockUnitProductionDay>();
    }

    /// <summary>
    /// Groups rows by day and field number, sums kilograms and, separately, the kilograms of
    /// rubbish rows, then rounds each to two decimals with midpoints away from zero: 1.005 + 2.000
    /// gives 3.01. The total includes the rubbish rows.
    /// </summary>
    static IEnumerable<FieldProductionDay> BlockUnitRowsToFieldProductionDays(IEnumerable<BlockUnitProductionDay> rows)
    {
        return rows
            .GroupBy(row => (row.Day, row.FieldNumber))
            .Select(group => new FieldProductionDay(
                group.Key.Day,
                group.Key.FieldNumber,
                decimal.ToDouble(Math.Round(group.Sum(row => row.Kgs), 2, MidpointRounding.AwayFromZero)),
                decimal.ToDouble(Math.Round(group.Where(row => row.IsRubbish).Sum(row => row.Kgs), 2, MidpointRounding.AwayFromZero))))
            .ToList();
    }

    /// <summary>
    /// Joins the Season, Recent and Today segments with " | " and appends any window warnings, for
    /// example "Season: 08:15 (1,234 rows) | Recent: n/a | Today: n/a".
    /// </summary>
    static string? FormatHarvestFreshness(HarvestSeasonWindowRead read)
    {
        if (read == null)
            return null;

        var segments = new[]
        {
            FormatHarvestBandFreshness("Season", read.ColdHistory),
            FormatHarvestBandFreshness("Recent", read.WarmRecent),
            FormatHarvestBandFreshness("Today", read.HotToday)
        }.Where(a => !string.IsNullOrWhiteSpace(a));

        var joined = string.Join("  |  ", segments);
        if (read.Warnings != null && read.Warnings.Any())
            joined += "  |  " + string.Join(" ", read.Warnings);
        return joined;
    }

    /// <summary>
    /// Same layout as the field-day overload, for the block-unit window.
    /// </summary>
    static string? FormatHarvestFreshness(BlockUnitProductionSeasonWindowRead read)
    {
        if (read == null)
            return null;

        var segments = new[]
        {
            FormatHarvestBandFreshness("Season", read.ColdHistory),
            FormatHarvestBandFreshness("Recent", read.WarmRecent),
            FormatHarvestBandFreshness("Today", read.HotToday)
        }.Where(a => !string.IsNullOrWhiteSpace(a));

        var joined = string.Join("  |  ", segments);
        if (read.Warnings != null && read.Warnings.Any())
            joined += "  |  " + string.Join(" ", read.Warnings);
        return joined;
    }

    /// <summary>
    /// Shows the band's local load time and its row count with thousands separators, or "n/a" if
    /// the band is missing or has no range.
    /// </summary>
    static string FormatHarvestBandFreshness(string label, HarvestSeasonWindowBand band)
    {
        if (band == null || !band.HasRange)
            return $"{label}: n/a";

        return $"{label}: {band.LoadedAt.LocalDateTime:HH:mm} ({band.RowCount:#,0} rows)";
    }

    static string FormatHarvestBandFreshness(string label, BlockUnitProductionSeasonWindowBand band)
    {
        if (band == null || !band.HasRange)
            return $"{label}: n/a";

        return $"{label}: {band.LoadedAt.LocalDateTime:HH:mm} ({band.RowCount:#,0} rows)";
    }

    /// <summary>
    /// Rebuilds the three band statuses and the freshness text from the active window, then chooses
    /// one warning in order: assembling progress, a running refresh, window warnings, otherwise
    /// none. Every window change calls this.
    /// </summary>
    void UpdateHarvestStatuses()
    {
        if (UseBlockUnitHarvestModel)
        {
            SeasonStatus = CreateBandStatus("Season", currentBlockUnitSeasonWindow?.ColdHistory);
            RecentStatus = CreateBandStatus("Recent", currentBlockUnitSeasonWindow?.WarmRecent);
            TodayStatus = CreateBandStatus("Today", currentBlockUnitSeasonWindow?.HotToday);
            HarvestFreshness = FormatHarvestFreshness(currentBlockUnitSeasonWindow);
        }
        else
        {
            SeasonStatus = CreateBandStatus("Season", currentSeasonWindow?.ColdHistory);
            RecentStatus = CreateBandStatus("Recent", currentSeasonWindow?.WarmRecent);
            TodayStatus = CreateBandStatus("Today", currentSeasonWindow?.HotToday);
            HarvestFreshness = FormatHarvestFreshness(currentSeasonWindow);
        }

        var metadata = GetCurrentHarvestMetadata();
        var warnings = GetDisplayHarvestWarnings(metadata).ToList();

        if (metadata?.Status == HarvestSeasonWindowReadStatus.Assembling)
        {
            // With progress at 40 percent the summary reads "Loading... 40%".
            HarvestWarningSummary = metadata.Progress == null
                ? "Loading..."
                : $"Loading... {metadata.Progress.PercentComplete}%";
            HarvestWarningDetail = FormatHarvestProgressDetail(metadata);
            HasHarvestWarning = true;
        }
        else if (IsRefreshingHarvest)
        {
            HarvestWarningSummary = "Refreshing harvest data";
            HarvestWarningDetail = "Refreshing today and recent harvest data.";
            HasHarvestWarning = true;
        }
        else if (metadata?.Status == HarvestSeasonWindowReadStatus.Assembling &&
                 (!CurrentHarvestRowsAny() || metadata.Progress != null))
        {
            HarvestWarningSummary = metadata.Progress == null
                ? "Refreshing harvest data"
                : $"Refreshing harvest data {metadata.Progress.PercentComplete}%";
            HarvestWarningDetail = FormatHarvestProgressDetail(metadata);
            HasHarvestWarning = true;
        }
        else if (warnings.Any())
        {
            HarvestWarningSummary = warnings.First();
            HarvestWarningDetail = string.Join(Environment.NewLine, warnings);
            HasHarvestWarning = true;
        }
        else
        {
            HarvestWarningSummary = null;
            HarvestWarningDetail = null;
            HasHarvestWarning = false;
        }

        OnHarvestStatusChanged();
    }

    /// <summary>
    /// When the window is assembling without progress but already has rows, the warning equal to
    /// the status message is left out.
    /// </summary>
    IEnumerable<string> GetDisplayHarvestWarnings(HarvestSeasonWindowMetadata metadata)
    {
        var warnings = UseBlockUnitHarvestModel
            ? currentBlockUnitSeasonWindow?.Warnings
            : currentSeasonWindow?.Warnings;
        if (warnings == null)
            return Enumerable.Empty<string>();
        if (metadata?.Status == HarvestSeasonWindowReadStatus.Assembling &&
            metadata.Progress == null &&
            CurrentHarvestRowsAny())
        {
            return warnings.Where(warning => !string.Equals(warning, metadata.StatusMessage, StringComparison.Ordinal));
        }

        return warnings;
    }

    /// <summary>
    /// Joins the status message, progress message, stage and step line, skipping blank parts. With
    /// 1,200 of 3,000 steps at 40 percent the last line is "Progress: 40% (1,200/3,000)"; zero
    /// total steps leaves that line out.
    /// </summary>
    static string FormatHarvestProgressDetail(HarvestSeasonWindowMetadata metadata)
    {
        if (metadata?.Progress == null)
            return metadata?.StatusMessage;

        var progress = metadata.Progress;
        var steps = progress.TotalSteps > 0 ? $"{progress.CompletedSteps:#,0}/{progress.TotalSteps:#,0}" : null;
        return string.Join(Environment.NewLine, new[]
        {
            metadata.StatusMessage,
            progress.Message,
            string.IsNullOrWhiteSpace(progress.Stage) ? null : $"Stage: {progress.Stage}",
            string.IsNullOrWhiteSpace(steps) ? null : $"Progress: {progress.PercentComplete}% ({steps})"
        }.Where(text => !string.IsNullOrWhiteSpace(text)));
    }

    /// <summary>
    /// Notifies every status property at once and re-evaluates the commands.
    /// </summary>
    void OnHarvestStatusChanged()
    {
        OnPropertyChanged(nameof(SeasonStatus));
        OnPropertyChanged(nameof(RecentStatus));
        OnPropertyChanged(nameof(TodayStatus));
        OnPropertyChanged(nameof(HarvestFreshness));
        OnPropertyChanged(nameof(HarvestWarningSummary));
        OnPropertyChanged(nameof(HarvestWarningDetail));
        OnPropertyChanged(nameof(HasHarvestWarning));
        OnPropertyChanged(nameof(HarvestEngineLabel));
        raise();
    }

    /// <summary>
    /// A single-day band shows one date and a longer band shows "start - end"; the compact age
    /// appears both as the status value and in the tooltip.
    /// </summary>
    static HarvestBandStatus CreateBandStatus(string label, HarvestSeasonWindowBand band, bool isRefreshing = false)
    {
        if (band == null || !band.HasRange)
            return new HarvestBandStatus(label, "n/a", $"{label} band is not available.", isRefreshing);

        var range = band.StartDate.Date == band.EndDate.Date
            ? band.StartDate.ToString("d MMM")
            : $"{band.StartDate:d MMM} - {band.EndDate:d MMM}";
        var age = Talredex.CompactAge.From(band.LoadedAt);
        var tip = $"{range}; {band.RowCount:#,0} rows loaded {age} ago at {band.LoadedAt.LocalDateTime:g}";
        return new HarvestBandStatus(label, age, tip, isRefreshing);
    }

    static HarvestBandStatus CreateBandStatus(string label, BlockUnitProductionSeasonWindowBand band, bool isRefreshing = false)
    {
        if (band == null || !band.HasRange)
            return new HarvestBandStatus(label, "n/a", $"{label} band is not available.", isRefreshing);

        var range = band.StartDate.Date == band.EndDate.Date
            ? band.StartDate.ToString("d MMM")
            : $"{band.StartDate:d MMM} - {band.EndDate:d MMM}";
        var age = Talredex.CompactAge.From(band.LoadedAt);
        var tip = $"{range}; {band.RowCount:#,0} block-unit rows loaded {age} ago at {band.LoadedAt.LocalDateTime:g}";
        return new HarvestBandStatus(label, age, tip, isRefreshing);
    }

    /// <summary>
    /// Used before any window has loaded and whenever RunQuery resets.
    /// </summary>
    static HarvestBandStatus EmptyBandStatus(string label) =>
        new HarvestBandStatus(label, "n/a", $"{label} band has not loaded.", false);

    /// <summary>
    /// Rebuilds just one band's status with the refreshing flag and notifies only that property;
    /// UpdateHarvestStatuses later builds statuses without the flag.
    /// </summary>
    void MarkBandRefreshing(SeasonWindowBandKind kind, bool refreshing)
    {
        switch (kind)
        {
            case SeasonWindowBandKind.ColdHistory:
                SeasonStatus = UseBlockUnitHarvestModel
                    ? CreateBandStatus("Season", currentBlockUnitSeasonWindow?.ColdHistory, refreshing)
                    : CreateBandStatus("Season", currentSeasonWindow?.ColdHistory, refreshing);
                OnPropertyChanged(nameof(SeasonStatus));
                break;
            case SeasonWindowBandKind.WarmRecent:
                RecentStatus = UseBlockUnitHarvestModel
                    ? CreateBandStatus("Recent", currentBlockUnitSeasonWindow?.WarmRecent, refreshing)
                    : CreateBandStatus("Recent", currentSeasonWindow?.WarmRecent, refreshing);
                OnPropertyChanged(nameof(RecentStatus));
                break;
            case SeasonWindowBandKind.HotToday:
                TodayStatus = UseBlockUnitHarvestModel
                    ? CreateBandStatus("Today", currentBlockUnitSeasonWindow?.HotToday, refreshing)
                    : CreateBandStatus("Today", currentSeasonWindow?.HotToday, refreshing);
                OnPropertyChanged(nameof(TodayStatus));
                break;
        }
    }

    static string GetBandLabel(SeasonWindowBandKind kind)
    {
        switch (kind)
        {
            case SeasonWindowBandKind.ColdHistory:
                return "Season";
            case SeasonWindowBandKind.WarmRecent:
                return "Recent";
            case SeasonWindowBandKind.HotToday:
                return "Today";
            default:
                return "Harvest";
        }
    }

    /// <summary>
    /// Returns a new window with one band swapped and LoadedAt set to now, keeping the dates, other
    /// bands, warnings and metadata; an unlisted kind returns the window unchanged.
    /// </summary>
    static HarvestSeasonWindowRead ReplaceBand(HarvestSeasonWindowRead read, HarvestSeasonWindowBand band)
    {
        switch (band.Kind)
        {
            case SeasonWindowBandKind.ColdHistory:
                return new HarvestSeasonWindowRead(read.SeasonStartDate, read.SeasonEndDate, DateTimeOffset.Now, band, read.WarmRecent, read.HotToday, read.Warnings, read.Metadata);
            case SeasonWindowBandKind.WarmRecent:
                return new HarvestSeasonWindowRead(read.SeasonStartDate, read.SeasonEndDate, DateTimeOffset.Now, read.ColdHistory, band, read.HotToday, read.Warnings, read.Metadata);
            case SeasonWindowBandKind.HotToday:
                return new HarvestSeasonWindowRead(read.SeasonStartDate, read.SeasonEndDate, DateTimeOffset.Now, read.ColdHistory, read.WarmRecent, band, read.Warnings, read.Metadata);
        }

        return read;
    }

    static BlockUnitProductionSeasonWindowRead ReplaceBand(BlockUnitProductionSeasonWindowRead read, BlockUnitProductionSeasonWindowBand band)
    {
        switch (band.Kind)
        {
            case SeasonWindowBandKind.ColdHistory:
                return new BlockUnitProductionSeasonWindowRead(read.SeasonStartDate, read.SeasonEndDate, DateTimeOffset.Now, band, read.WarmRecent, read.HotToday, read.Warnings, read.Metadata);
            case SeasonWindowBandKind.WarmRecent:
                return new BlockUnitProductionSeasonWindowRead(read.SeasonStartDate, read.SeasonEndDate, DateTimeOffset.Now, read.ColdHistory, band, read.HotToday, read.Warnings, read.Metadata);
            case SeasonWindowBandKind.HotToday:
                return new BlockUnitProductionSeasonWindowRead(read.SeasonStartDate, read.SeasonEndDate, DateTimeOffset.Now, read.ColdHistory, read.WarmRecent, band, read.Warnings, read.Metadata);
        }

        return read;
    }

    /// <summary>
    /// Builds one summary day dated today with one entry per field of the first day, each summing
    /// kilograms and rubbish over all days with that field number. If two days hold 10 and 15 kg
    /// for field 3, its total is 25; a field absent from the first day gets no entry, and an empty
    /// input gives an empty day.
    /// </summary>
    static PickedFieldsDay getTotals(IEnumerable<PickedFieldsDay> prod)
    {
        var summaryDay = prod.FirstOrDefault();
        if (summaryDay == null)
            return new PickedFieldsDay(DateTime.Today, new PickedField[] { });

        var pickFields = new List<PickedField>();
        foreach (var pick in summaryDay.PickFields)
        {
            double kgs = prod.SelectMany(a => a.PickFields).Where(b => b.Field.FieldNumber == pick.Field.FieldNumber).Sum(c => c.PickedKgs);
            double rubbish = prod.SelectMany(a => a.PickFields).Where(b => b.Field.FieldNumber == pick.Field.FieldNumber).Sum(c => c.RubbishKgs);
            var p = new PickedField(pick.Field, kgs, rubbish);
            pickFields.Add(p);
        }
        return new PickedFieldsDay(DateTime.Today, pickFields.ToArray());
    }

    /// <summary>
    /// Makes each command re-evaluate its CanExecute after a state change.
    /// </summary>
    void raise()
    {
        ExportPickDaysReportCommand.RaiseCanExecuteChanged();
        ExportWeeklyReportCommand.RaiseCanExecuteChanged();
        ExportUnitReportCommand.RaiseCanExecuteChanged();
        RefreshHarvestCommand?.RaiseCanExecuteChanged();
    }

    /// <summary>
    /// Re-filters the cached full-season grid for the new location without querying, then saves the
    /// single selected Id, or null when all locations are shown.
    /// </summary>
    private void Locations_CurrentChanged(object sender, EventArgs e)
    {
        if (fullSeasonProduction == null)
            return;

        var locs = getSelectedLocations();
        var division = getSelectedDivision();
        selectedFields = filterFields(locs, seasonFields, division, cultivars);
        OnPropertyChanged(nameof(Fields));

        selectedProduction = filterProduction(locs, fullSeasonProduction, division, cultivars);
        PickedField.SetProductionScores(selectedProduction);
        OnPropertyChanged(nameof(Production));

        selectedTotals = getTotals(selectedProduction);
        OnPropertyChanged(nameof(Totals));

        updateStats();
        saveLocationPreferences(locs.Length == 1 ? locs[0].Id : null);
    }
    /// <summary>
    /// A new division changes which locations apply, so the location list is rebuilt; as
    /// setupLocations detaches the location handler, the refilter is called directly here, then the
    /// division code is saved.
    /// </summary>
    private void Divisions_CurrentChanged(object sender, EventArgs e)
    {
        if (fullSeasonProduction == null)
            return;

        var div = getSelectedDivision();
        var seasLocs = getSeasonPickLocations(seasonFields, allLocations, div, cultivars);
        setupLocations(seasLocs);

        Locations_CurrentChanged(sender, e);
        saveDivisionPreferences(div.DivisionCode);

    }
    /// <summary>
    /// Only SelectedSeason changes trigger a reload; other navigator properties, such as IsWorking,
    /// are ignored.
    /// </summary>
    private void SeasonNavigator_PropertyChanged(object sender, PropertyChangedEventArgs e)
    {
        if ((e.PropertyName == nameof(ZensaRix.CommonViews.SeasonNavigatorViewModel.SelectedSeason)))
            RunQuery();
    }

    /// <summary>
    /// Can be called more than once; later calls return at once because of the isDisposed flag.
    /// </summary>
    public void Dispose()
    {
        if (isDisposed)
            return;
        isDisposed = true;
        if (Locations != null)
            Locations.CurrentChanged -= Locations_CurrentChanged;
        if (Divisions != null)
            Divisions.CurrentChanged -= Divisions_CurrentChanged;
        if (seasonNavigator != null)
            seasonNavigator.PropertyChanged -= SeasonNavigator_PropertyChanged;
        locationSubscription?.Dispose();
    }


}
