/*
 * Loads the work sessions for a chosen date range and then ranks worker performance across them. A
 * period change from PeriodVM, or a call to RunQuery, runs LoadSessions, which clears earlier
 * results, fetches the activity and employer lists, the light sessions and the per-day config for
 * the range, and rebuilds the division, location and activity filter lists. The Go command then
 * runs LoadPeriodPerformance, which fetches full data for each session that passes the filters and
 * builds one pay record per worker per session. filterByContractor groups those daily records per
 * employee into period records that feed PerfWorkers, the rankings and the stats panel, and the
 * export command writes them to CSV. LoadSessions is skipped while either load runs, and Go is
 * skipped while a ranking load runs.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using Yummy.App;
using Yummy.Central;
using Yummy.Client.UI;
using Yummy.Contractors;
using Yummy.List;
using Yummy.Performance;
using Yummy.Types;
using Yummy.Work;
using ZensaRix.CommonViews;

namespace ZensaRix.Performance.PerfPeriod
{
    public class PerfPeriodViewModel : NavigationViewModelBase, ILoadByDate
    {
        // Services
        private readonly IMessageStream messageStream;
        private readonly FarmAppSettings app;
        private readonly IAppConfig localConfig;
        private readonly FullSessionQuery sessionQuery;
        private readonly ILightSessionQuery lightSessionQuery;
        private readonly IOrgConfigQuery configQuery;
        private readonly IAppSettingsQuery settingsQuery;
        private readonly IActivityQuery activityQuery;
        private readonly IContractorQuery contractorQuery;
        private IDisposable[] subscriptions;
        /// <summary>
        /// Built from configQuery and settingsQuery. LoadSessions fills it for the whole period, so
        /// LoadPeriodPerformance can read config and settings synchronously for each session's work
        /// date.
        /// </summary>
        private readonly ConfigAndSettingsCache configCache;

        // All data loaded
        private List<TimesheetActivity> allActivities = new();
        /// <summary>
        /// Replaced on each session load by LoadLists. rebuildContractors picks from it the
        /// employers that occur in the loaded performance records.
        /// </summary>
        private List<Contractor> allContractors = new();
        private Contractor selectedContractor;

        // Session records
        private List<IPerfWorker> allPerfRecords;

        // Worker pay records per session
        private List<PerfWorkerPay> allDailyPerfWorkers;


        // Worker pay records for the period
        private List<PerfWorkerPay> allPerfWorkers;

        // Rankings
        private bool isLoadingRankings;

        // Collections bound to UI
        public ObservableCollection<Division> DivisionsList { get; private set; } = new ObservableCollection<Division>();
        public ObservableCollection<Division> DivisionFilters { get; private set; } = new ObservableCollection<Division>();
        public ObservableCollection<Location> LocationsList { get; private set; } = new ObservableCollection<Location>();
        public ObservableCollection<Location> LocationFilters { get; private set; } = new ObservableCollection<Location>();
        public ObservableCollection<TimesheetActivity> ActivitiesList { get; private set; } = new ObservableCollection<TimesheetActivity>();
        public ObservableCollection<TimesheetActivity> ActivityFilters { get; private set; } = new ObservableCollection<TimesheetActivity>();
        /// <summary>
        /// Sentinel with Id -1. Both the contractor filter and the daily export treat Id -1 like a
        /// null selection, meaning records from every employer are kept.
        /// </summary>
        private Contractor contractorALL = Contractor.CreateEmpty(-1, "All employers");
        public ObservableCollection<Contractor> ContractorsList { get; private set; } = new ObservableCollection<Contractor>();

        // Message
        private string message;


        // Body mode
        private SessionBodyMode bodyMode;


        // State
        private ScreenStates screenMode = ScreenStates.GotNothing;

        // Work unit totals for the period
        public ObservableCollection<WorkSessionUnit> WorkUnitTotals { get; private set; } = new ObservableCollection<WorkSessionUnit>();
        public ObservableCollection<PerfSession> PerfSessions { get; private set; } = new ObservableCollection<PerfSession>();

        /// <summary>
        /// Creates only the session and performance lists. The services, CSessions, PerfWorkers,
        /// PeriodVM, Rankings, StatsPanel and the commands stay unset.
        /// </summary>
        public PerfPeriodViewModel()
        {
            Sessions = new ObservableCollection<WorkSessionVM>();
            LightSessions = new ObservableCollection<LightSession>();
            allPerfRecords = new();
            allDailyPerfWorkers = new();
            allPerfWorkers = new();
        }

        public PerfPeriodViewModel(string title, IMessageStream messageStream, FarmAppSettings app,
            IAppSettingsQuery settingsQuery, FullSessionQuery sessionQuery, IActivityQuery activityQuery,
            IContractorQuery contractorQuery, ILightSessionQuery lightSessionQuery, IOrgConfigQuery configQuery)
        {
            this.Title = title;
            this.messageStream = messageStream;
            this.app = app;
            this.settingsQuery = settingsQuery;
            this.sessionQuery = sessionQuery;
            this.activityQuery = activityQuery;
            this.contractorQuery = contractorQuery;
            this.lightSessionQuery = lightSessionQuery;
            this.configQuery = configQuery;

            // Read from app, so app must not be null here.
            localConfig = app.LocalConfig;
            ScreenMode = ScreenStates.Ready;
            BodyMode = SessionBodyMode.RankingState;

            Sessions = new ObservableCollection<WorkSessionVM>();
            LightSessions = new ObservableCollection<LightSession>();
            CSessions = new ObservableCollection<WorkSession>();
            allPerfRecords = new();
            allDailyPerfWorkers = new();
            allPerfWorkers = new();
            PerfWorkers = new ObservableCollection<PerfWorkerPay>();

            PeriodVM = new PeriodViewModel();
            PeriodVM.Add24HoursToEndTime = false;
            PeriodVM.ShowMonth = true;

            // Every period change picked in PeriodVM starts a fresh LoadSessions for that range,
            // which clears any rankings already built.
            PeriodVM.PeriodChanged.Subscribe(periodChangedHandler);
            ExportCommand = new Prism.Commands.DelegateCommand<string>(ExecuteExport);
            GoCommand = new Prism.Commands.DelegateCommand(ExecuteGo);
            FilterDivisionCommand = new Prism.Commands.DelegateCommand<Division>(ExecuteFilterDivision);
            FilterLocationCommand = new Prism.Commands.DelegateCommand<Location>(ExecuteFilterLocation);
            FilterActivityCommand = new Prism.Commands.DelegateCommand<TimesheetActivity>(ExecuteFilterActivity);
            RemoveFilterDivisionCommand = new Prism.Commands.DelegateCommand<Division>(ExecuteRemoveFilterDivision);
            RemoveFilterLocationCommand = new Prism.Commands.DelegateCommand<Location>(ExecuteRemoveFilterLocation);
            RemoveFilterActivityCommand = new Prism.Commands.DelegateCommand<TimesheetActivity>(ExecuteRemoveFilterActivity);

            Rankings = new RankingViewModel();
            StatsPanel = new PeriodStatsViewModel();

            // Created last, from the same config and settings queries passed in above.
            configCache = new ConfigAndSettingsCache(configQuery, settingsQuery);
        }

        /// <summary>
        /// Runs as async void from the period subscription. LoadSessions catches its own load
        /// errors and shows them as the message.
        /// </summary>
        private async void periodChangedHandler((DateTime From, DateTime To) period)
        {
            await LoadSessions(new YummyDateRange(period.From, period.To));
        }

        public IDateRange WorkPeriod { get; protected set; }
        public IPerfRanking Rankings { get; }
        public PeriodStatsViewModel StatsPanel { get; }
        /// <summary>
        /// The setter re-runs filterByContractor on every assignment, even when the value is
        /// unchanged, so setting it rebuilds PerfWorkers, the stats panel and the rankings.
        /// </summary>
        public Contractor SelectedContractor
        {
            get => selectedContractor;
            set
            {
                selectedContractor = value;
                RaisePropertyChanged(nameof(SelectedContractor));
                filterByContractor();
            }
        }

        public string Message
        {
            get => message;
            set
            {
                message = value;
                RaisePropertyChanged(nameof(Message));
            }
        }

        /// <summary>
        /// Notifies only on a real change. LoadSessions also reads this value as its busy flag.
        /// </summary>
        public ScreenStates ScreenMode
        {
            get => screenMode;
            set
            {
                if (screenMode != value)
                {
                    screenMode = value;
                    RaisePropertyChanged(nameof(ScreenMode));
                }
            }
        }

        public SessionBodyMode BodyMode
        {
            get => bodyMode;
            set
            {
                if (bodyMode != value)
                {
                    bodyMode = value;
                    RaisePropertyChanged(nameof(BodyMode));
                }
            }
        }

        public ObservableCollection<WorkSession> CSessions { get; private set; }
        public ObservableCollection<WorkSessionVM> Sessions { get; private set; }
        public ObservableCollection<LightSession> LightSessions { get; private set; }
        public ObservableCollection<PerfWorkerPay> PerfWorkers { get; private set; }
        public PeriodViewModel PeriodVM { get; private set; }
        /// <summary>
        /// Raises a change notification on every set. LoadSessions and ExecuteGo read it to skip
        /// work while a ranking load runs.
        /// </summary>
        public bool IsLoadingRankings { get => isLoadingRankings; set { isLoadingRankings = value; RaisePropertyChanged(nameof(IsLoadingRankings)); } }

        // Commands
        public Prism.Commands.DelegateCommand<string> ExportCommand { get; set; }
        public Prism.Commands.DelegateCommand GoCommand { get; set; }
        public Prism.Commands.DelegateCommand<Division> FilterDivisionCommand { get; set; }
        public Prism.Commands.DelegateCommand<Location> FilterLocationCommand { get; set; }
        public Prism.Commands.DelegateCommand<TimesheetActivity> FilterActivityCommand { get; set; }
        public Prism.Commands.DelegateCommand<Division> RemoveFilterDivisionCommand { get; set; }
        public Prism.Commands.DelegateCommand<Location> RemoveFilterLocationCommand { get; set; }
        public Prism.Commands.DelegateCommand<TimesheetActivity> RemoveFilterActivityCommand { get; set; }

        /// <summary>
        /// Does nothing until a ranking load has produced period records. "totals" and "items"
        /// export the period records by descending ProductivityScore, where a missing score sorts
        /// as the type's default value. "daily" exports the per-session records.
        /// </summary>
        private async void ExecuteExport(string reportType)
        {
            if (PerfWorkers.Count == 0)
                return;

            var reporter = await PeriodPerfReporter.Create(app.OutputFolder, app.Logger);
            reporter.SetPeriod(WorkPeriod);

            // Deferred query over the daily records. It is enumerated only if the report type is
            // "daily", and it uses the contractor selected at that point. Rows sort by
            // IsPaidHourly, then by their session's date, division, location and activity, then by
            // employee.
            var list = from p in allDailyPerfWorkers
                       where (SelectedContractor == null || SelectedContractor.Id == -1 || p.Perf.ContractorId == SelectedContractor?.Id)
                       orderby p.Perf.IsPaidHourly,
                            p.Perf.GetSession()?.WorkDate,
                            p.Perf.GetSession()?.DivisionName,
                            p.Perf.GetSession()?.LocationName,
                            p.Perf.GetSession()?.ActivityName,
                            p.Perf.EmployeeId
                       select p;

            string fname;
            try
            {
                switch (reportType)
                {
                    case "totals":
                        fname = await reporter.RunReport(reportType, PerfWorkers.OrderByDescending(a => a.ProductivityScore.GetValueOrDefault()),
                            $"Performance period totals {WorkPeriod.StartDate:yyyy-MM-dd}-{WorkPeriod.EndDate:yyyy-MM-dd}.csv");
                        break;

                    case "items":
                        fname = await reporter.RunReport(reportType, PerfWorkers.OrderByDescending(a => a.ProductivityScore.GetValueOrDefault()),
                            $"Performance period items {WorkPeriod.StartDate:yyyy-MM-dd}-{WorkPeriod.EndDate:yyyy-MM-dd}.csv");
                        break;

                    case "daily":
                        fname = await reporter.RunReport(reportType, list,
                            $"Performance period daily {WorkPeriod.StartDate:yyyy-MM-dd}-{WorkPeriod.EndDate:yyyy-MM-dd}.csv");
                        break;

                    default:
                        // Only "totals", "items" and "daily" are handled. Any other command
                        // parameter throws here, before a file is opened, and is shown as the
                        // screen message.
                        throw new NotImplementedException();
                }

                // UseShellExecute opens the CSV in whatever program is associated with it. A
                // failure, here or while writing the report, is shown as the screen message
                // instead of being thrown.
                Process.Start(new ProcessStartInfo($"{fname}") { UseShellExecute = true });
            }
            catch (Exception ex)
            {
                ShowError(ex.Message);
            }
        }

        /// <summary>
        /// Ignored while a ranking load is running, so two ranking loads never fill the same lists
        /// at once.
        /// </summary>
        private async void ExecuteGo()
        {
            if (IsLoadingRankings)
                return;

            await LoadPeriodPerformance();
        }

        /// <summary>
        /// Adds the division to the filter only if it is not already there, judged by the type's
        /// equality, so picking it twice has no effect. The filter is applied at the next Go.
        /// </summary>
        private void ExecuteFilterDivision(Division division)
        {
            if (!DivisionFilters.Contains(division))
                DivisionFilters.Add(division);
        }

        /// <summary>
        /// Same rule as the division filter: duplicates are ignored, and the filter takes effect at
        /// the next Go.
        /// </summary>
        private void ExecuteFilterLocation(Location location)
        {
            if (!LocationFilters.Contains(location))
                LocationFilters.Add(location);
        }

        /// <summary>
        /// Same rule as the division filter: duplicates are ignored, and the filter takes effect at
        /// the next Go.
        /// </summary>
        private void ExecuteFilterActivity(TimesheetActivity activity)
        {
            if (!ActivityFilters.Contains(activity))
                ActivityFilters.Add(activity);
        }

        /// <summary>
        /// Removing a division that is not in the filter does nothing.
        /// </summary>
        private void ExecuteRemoveFilterDivision(Division division)
        {
            if (DivisionFilters.Contains(division))
                DivisionFilters.Remove(division);
        }

        private void ExecuteRemoveFilterLocation(Location location)
        {
            if (LocationFilters.Contains(location))
                LocationFilters.Remove(location);
        }

        private void ExecuteRemoveFilterActivity(TimesheetActivity activity)
        {
            if (ActivityFilters.Contains(activity))
                ActivityFilters.Remove(activity);
        }





        /// <summary>
        /// Reloads everything the screen shows for a new period. The earlier rankings are cleared
        /// first, so the user must press Go again to rebuild them.
        /// </summary>
        private async Task LoadSessions(IDateRange period)
        {
            // Returns early while a ranking load is running, so the lists it reads are never
            // cleared mid-load. ScreenMode is set to Loading just below for the length of the load,
            // so a second period change arriving during it is dropped rather than run alongside.
            if (IsLoadingRankings || ScreenMode == ScreenStates.Loading)
                return;

            CSessions.Clear();
            Sessions.Clear();
            LightSessions.Clear();
            DivisionsList.Clear();
            // Clears the performance lists, rankings and stats panel, because they belong to the
            // previous period.
            ClearPerf();


            // Set before loading starts. The export filename and the reporter's period are read
            // from this value.
            WorkPeriod = period;
            // Loading serves here as the busy flag for the guard above. It is always put back to
            // Ready after the try block, even when the load throws, so the screen never stays
            // locked.
            ScreenMode = ScreenStates.Loading;
            BodyMode = SessionBodyMode.RankingState;

            try
            {
                ShowMessage($"loading {period.From:d} to {period.To:d}");

                // Get activities, and employers list
                await LoadLists();

                // A failed query result adds no sessions and shows no message. The filter lists
                // then come out empty.
                var res = await lightSessionQuery.GetSessionsAsync(WorkPeriod.StartDate, WorkPeriod.EndDate);
                if (res.Success)
                {
                    // The ordered sequence is enumerated twice, so LightSessions and Sessions get
                    // the same date order.
                    var sessions = res.Result.OrderBy(a => a.WorkDate);

                    foreach (var controlSession in sessions)
                        LightSessions.Add(controlSession);

                    foreach (var sess in sessions)
                        Sessions.Add(new WorkSessionVM(new ISessionStats[] { sess }));
                }

                ShowMessage($"loading variables...");
                // Loads config and settings for every day in the range. The pay calculator in
                // LoadPeriodPerformance reads them per session date, so this step must finish
                // before Go is used.
                await configCache.LoadPeriod(WorkPeriod.StartDate, WorkPeriod.EndDate);

                // The division, location and activity lists are built from the sessions just
                // loaded.
                rebuildFilterLists();
                displayPeriodTotals();
                // A null message clears the progress text once loading has succeeded.
                ShowMessage(null);
            }
            catch (Exception ex)
            {
                ShowError($"!! {ex.Message}");
            }
            ScreenMode = ScreenStates.Ready;
        }

        public override void OnNavigatedTo()
        {
            base.OnNavigatedTo();
        }

        /// <summary>
        /// Widens the given date to the full week that contains it and shows that range in
        /// PeriodVM. It returns the load task so the caller can await it.
        /// </summary>
        public Task RunQuery(DateTime date)
        {
            var fullDate = YummyWeek.FromDate(date);
            PeriodVM.SetPeriod(fullDate.StartDate, fullDate.EndDate);
            return LoadSessions(fullDate);
        }

        /// <summary>
        /// Clears the same results as ClearPerf except the stats panel, which filterByContractor
        /// reloads at the end.
        /// </summary>
        private async Task LoadPeriodPerformance()
        {
            allPerfRecords.Clear();
            allDailyPerfWorkers.Clear();
            allPerfWorkers.Clear();
            PerfWorkers.Clear();
            PerfSessions.Clear();
            Rankings.Clear();
            IsLoadingRankings = true;

            // Filter the sessions by the selected divisions, locations, and activities.
            var divisionCodes = DivisionFilters.Select(a => a.DivisionCode).ToArray();
            var locationIds = LocationFilters.Select(a => a.Id).ToArray();
            var activityIds = ActivityFilters.Select(a => a.Id).ToArray();

            var filteredSessions = new List<LightSession>();
            foreach (var sess in LightSessions)
            {
                if (divisionCodes.Length > 0 && !divisionCodes.Contains(sess.DivisionCode))
                    continue;

                if (locationIds.Length > 0 && !locationIds.Contains(sess.LocationId))
                    continue;

                if (activityIds.Length > 0 && !activityIds.Contains(sess.ActivityId))
                    continue;

                filteredSessions.Add(sess);
            }

            BodyMode = SessionBodyMode.RankingState;
            var progress = 0;
            var count = filteredSessions.Count;

            try
            {
                // Sessions are fetched one at a time in order. A failed fetch shows its message
                // and moves on to the next session. An exception stops the loop, but the steps
                // after the try still run on whatever has loaded.
                foreach (var lsess in filteredSessions)
                {
                    ShowMessage($"Loading {progress + 1} of {count}: {lsess.WorkDate:ddd} {lsess.ActivityName} {lsess.DivisionName} {lsess.LocationName}");
                    var res = await sessionQuery.GetSessionDataAsync(lsess.GetVars(), true);
                    if (res.Success)
                    {
                        var session = lsess.ToWorkSession(res.Result);

                        // One pay calculator per session, using the casual pay rate and global
                        // settings in force on that session's work date.
                        var calc = HortAward2022.Create(session, configCache.GetConfigSync(session.WorkDate).CasualPayRate, configCache.GetSettingsSync(session.WorkDate).GlobalAppSettings);
                        var records = new List<PerfWorkerPay>();
                        foreach (var p in res.Result)
                        {
                            // Links each record to its session. Export ordering and
                            // createPerfSessions read it back through GetSession.
                            p.SetSession(session);
                            allPerfRecords.Add(p);

                            var worker = new PerfWorkerPay(p, calc);
                            allDailyPerfWorkers.Add(worker);
                            records.Add(worker);
                        }

                        PerfSessions.Add(new PerfSession(session, records));
                    }
                    else
                    {
                        ShowError(res.Message);
                    }
                    progress++;
                }

                ShowMessage(null);
            }
            catch (Exception ex)
            {
                ShowError($"!! {ex.Message}");
            }

            // Runs even after a failure, so the employer list and rankings reflect the sessions
            // that did load. Setting the selection inside rebuildContractors already runs
            // filterByContractor once.
            rebuildContractors();
            filterByContractor();
            IsLoadingRankings = false;
        }

        /// <summary>
        /// Rebuilds the period records from the daily records for the selected employer. For
        /// example, employee 7 with records in three sessions becomes one PerfWorkerPayPeriod
        /// holding those three records.
        /// </summary>
        private void filterByContractor()
        {
            allPerfWorkers.Clear();
            PerfWorkers.Clear();
            var filtered = allDailyPerfWorkers
                .Where(p => SelectedContractor == null || SelectedContractor.Id == -1 || p.Perf.ContractorId == SelectedContractor?.Id)
                .ToList();

            foreach (var grp in filtered.GroupBy(p1 => p1.Perf.EmployeeId).Select(g => new { Key = g.Key, Perfs = g.ToList() }))
            {
                var PerfWorker = new PerfWorkerPayPeriod(grp.Perfs);
                allPerfWorkers.Add(PerfWorker);
            }

            foreach (var p in allPerfWorkers)
                PerfWorkers.Add(p);

            // The stats panel gets sessions regrouped from the filtered daily records, so it
            // follows the employer filter, while PerfSessions keeps every session.
            StatsPanel.LoadSessions(createPerfSessions(filtered));
            Rankings.Load(PerfWorkers);
        }

        /// <summary>
        /// Groups records by the session object they were linked to in LoadPeriodPerformance.
        /// Records with no session are dropped.
        /// </summary>
        private static IEnumerable<PerfSession> createPerfSessions(IEnumerable<PerfWorkerPay> perfWorkers)
        {
            return perfWorkers
                .Where(p => p.Perf.GetSession() != null)
                .GroupBy(p => p.Perf.GetSession())
                .Select(g => new PerfSession(g.Key, g.ToList()))
                .ToList();
        }

        /// <summary>
        /// Starts both queries before awaiting either, so they run concurrently. If either one
        /// throws, WhenAll throws before assignment and both lists keep their previous contents.
        /// </summary>
        private async Task LoadLists()
        {
            var tAct = activityQuery.GetAllAsync();

            var tCon = contractorQuery.GetAllAsync();


            await Task.WhenAll(tAct, tCon);

            allActivities = (await tAct).ToList();
            allContractors = (await tCon).ToList();
        }

        /// <summary>
        /// Each division is distinct by its code and name pair, so one code that appears with two
        /// names gives two entries. Locations are handled the same way.
        /// </summary>
        private void rebuildFilterLists()
        {
            // distinct sessions
            var divisions = Sessions
                .GroupBy(s => new { s.DivisionCode, s.DivisionName })
                .Select(g => new Division(g.Key.DivisionCode, g.Key.DivisionName));

            DivisionsList.Clear();
            foreach (var item in divisions)
                DivisionsList.Add(item);

            var locations = Sessions.GroupBy(s => new { s.LocationId, s.LocationName })
                .Select(g => new Location(g.Key.LocationId, g.Key.LocationName));

            LocationsList.Clear();
            foreach (var item in locations)
                LocationsList.Add(item);

            var activityIds = Sessions
                .GroupBy(s => s.ActivityId)
                .Select(g => g.Key).ToList();

            // Only activities found in the master list appear. An activity id in the sessions that
            // has no matching master entry is left out.
            var acts = allActivities.Where(a => activityIds.Contains(a.Id));

            ActivitiesList.Clear();
            foreach (var item in acts)
                ActivitiesList.Add(item);
        }

        /// <summary>
        /// Lists only the employers that appear in the loaded performance records, with "All
        /// employers" first. The selection is reset to All, which runs the employer filter.
        /// </summary>
        private void rebuildContractors()
        {
            var conIds = allPerfRecords
                 .GroupBy(s => s.ContractorId)
                 .Select(g => g.Key).ToList();

            var cons = allContractors.Where(a => conIds.Contains(a.Id));

            ContractorsList.Clear();
            ContractorsList.Add(contractorALL);
            foreach (var item in cons)
                ContractorsList.Add(item);

            SelectedContractor = contractorALL;
        }

        /// <summary>
        /// Only clears WorkUnitTotals.
        /// </summary>
        private void displayPeriodTotals()
        {
            WorkUnitTotals.Clear();
        }

        /// <summary>
        /// Clears every performance result and the rankings and stats panel built from them,
        /// leaving the session and filter lists in place.
        /// </summary>
        private void ClearPerf()
        {
            allPerfRecords.Clear();
            allDailyPerfWorkers.Clear();
            allPerfWorkers.Clear();
            PerfWorkers.Clear();
            PerfSessions.Clear();
            Rankings.Clear();
            StatsPanel.Clear();
        }

        /// <summary>
        /// Writes to the same Message property as ShowMessage. Callers mark errors only by their
        /// text, such as the "!!" prefix on exceptions.
        /// </summary>
        private void ShowError(string error)
        {
            Message = error;
        }

        private void ShowMessage(string message)
        {
            Message = message;
        }
    }
}
