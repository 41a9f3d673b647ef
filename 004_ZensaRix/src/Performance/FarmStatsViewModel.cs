/*
 * Loads a week's picking statistics for a farm screen and turns them into two bound lists: per-day
 * rows, and per-location, per-unit totals with cost per kg, per outer and per inner. A period
 * change, from the period control or from RunQuery, stores the range in startTime/endTime and goes
 * through filterChanged to runQuery. runQuery lets only one load run at a time, using
 * periodVM.IsWorking as the busy flag. It loads the contractor and activity lists once, then calls
 * loadPicks, and when it finishes it starts again if the stored range has moved on. Nothing loads
 * until the view is first navigated to.
 */
using Yummy.App;
using Yummy.Contractors;
using Prism.Commands;

using Yummy.Types;
using Yummy.Work;
using Yummy.Picking;

using System.Collections.ObjectModel;
using System.ComponentModel;
using static System.Linq.Enumerable;
using User = System.String;
using Yummy.Client.UI;
using System.Windows.Data;
using ZensaRix.CommonViews;

namespace ZensaRix.Performance
{
    public class FarmStatsViewModel : NavigationViewModelBase, ILoadByDate
    {

        /// <summary>
        /// Builds only the period view model; the query, settings and message fields are left null,
        /// and the constructor below is the one that wires the data sources.
        /// </summary>
        public FarmStatsViewModel()
        {
            periodVM = new PeriodViewModel();
        }
        private readonly IMessageStream messageStream;
        private readonly ICachedSeasonQuery<DailyPickingStats> pickStatsQuery;
        private readonly IWorkQuery workQuery;
        private readonly IContractorQuery contractorQuery;
        /// <summary>
        /// Holds only non-archived activities, while allActivities keeps every activity; loadLists
        /// fills both once, in the same order.
        /// </summary>
        private ObservableCollection<TimesheetActivity> activities;
        private ObservableCollection<TimesheetActivity> allActivities;
        private ObservableCollection<Contractor> contractors;
        private PeriodViewModel periodVM;
        private bool hasStarted;
        /// <summary>
        /// Set on the first navigation; runQuery does nothing while it is false, so period changes
        /// before then are ignored.
        /// </summary>
        private bool hasBegun;
        public ObservableCollection<FarmPickStat> PickStats { get; }
        = new ObservableCollection<FarmPickStat>();
        public ObservableCollection<DailyPickingDto> DailyPickings { get; } = [];

        private readonly FarmAppSettings appSettings;
        private readonly IAppConfig localUserConfig;


        public FarmStatsViewModel(
            ICachedSeasonQuery<DailyPickingStats> pickStatsQuery,
            IContractorQuery contractorQuery,
            IWorkQuery workQuery,
            FarmAppSettings appSettings,
            IMessageStream messageStream,
            IAppConfig localUserConfig)
        {
            Title = "Activity";
            this.pickStatsQuery = pickStatsQuery;
            this.contractorQuery = contractorQuery;
            this.workQuery = workQuery;
            this.appSettings = appSettings;
            this.messageStream = messageStream;
            ExportCommand = new DelegateCommand(ExecuteExport, CanExecuteExport);
            this.localUserConfig = localUserConfig;




            activities = new ObservableCollection<TimesheetActivity>();
            allActivities = new ObservableCollection<TimesheetActivity>();
            contractors = new ObservableCollection<Contractor>();

            ContractorList = new ListCollectionView(contractors);
            periodVM = new PeriodViewModel();
            periodVM.Add24HoursToEndTime = false;

            // Every period change from the period control reaches onPeriodChanged, which stores
            // the range and starts a load.
            periodVM.PeriodChanged.Subscribe(onPeriodChanged);
            ExportCommand = new DelegateCommand(ExecuteExport, CanExecuteExport);
        }


        private string message;
        private string pickMessage;


        public string Message
        {
            get { return message; }
            set
            {
                message = value;
                OnPropertyChanged(nameof(Message));
                // HasMessage is computed from message, so bindings to it are notified here as
                // well.
                OnPropertyChanged(nameof(HasMessage));
            }
        }

        public bool HasMessage => !string.IsNullOrEmpty(message);
        /// <summary>
        /// Guards only the check-and-set of periodVM.IsWorking in runQuery.
        /// </summary>
        private object lockObj = new();
        /// <summary>
        /// The most recently requested range; loads compare their own range against these fields to
        /// detect a newer request.
        /// </summary>
        private DateTime startTime;
        private DateTime endTime;

        public string PickMessage
        {
            get => pickMessage;
            private set
            {
                pickMessage = value;
                OnPropertyChanged(nameof(PickMessage));
            }
        }

        /// <summary>
        /// Read from the period view model; raise() tells bindings when it flips.
        /// </summary>
        public bool IsWorking => periodVM.IsWorking;

        public PeriodViewModel PeriodVM => periodVM;

        public ListCollectionView ContractorList { get; private set; }
        public DelegateCommand ExportCommand { get; private set; }

        private async void ExecuteExport()
        {
        }

        private bool CanExecuteExport()
        {
            return true;
        }

        public async Task RunQuery(DateTime workDate)
        {
            // Sets the period control to the seven days from the week's start, then calls
            // onPeriodChanged directly with a range that ends the day before the next week's
            // start.
            var week = YummyWeek.FromDate(workDate);
            PeriodVM.SetPeriod(week.Date, week.Date.AddDays(6));
            onPeriodChanged((week.Date, week.GetNextWeek().Date.AddDays(-1)));
        }


        public override void OnNavigatedTo()
        {
            base.OnNavigatedTo();
            // Loads only on the first navigation; later returns to the view keep the data already
            // shown.
            if (!hasBegun)
            {
                hasBegun = true;
                if (!periodVM.IsWorking)
                {
                    RunQuery(DateTime.Today);
                }
            }
        }

        private void raise()
        {
            ExportCommand.RaiseCanExecuteChanged();
            OnPropertyChanged(nameof(IsWorking));
        }

        private async Task loadLists()
        {
            // The lists load once. If a query fails, nothing is added before the exception, so
            // contractors stays empty and the next load tries again.
            if (contractors == null || contractors.Count == 0)
            {
                Message = "Initialising...";
                try
                {
                    var contractorsTask = contractorQuery.GetAllAsync();
                    var activitiesTask = workQuery.GetActivitiesAsync();
                    // Both queries run at the same time; the awaits below only read the finished
                    // results.
                    await Task.WhenAll(contractorsTask, activitiesTask);
                    var cons = (await contractorsTask).OrderBy(a => a.ContractorName);
                    var sortedActivities = (await activitiesTask).OrderBy(a => a.Category).ThenBy(b => b.Order).ThenBy(c => c.Description);
                    var liveActivities = sortedActivities.Where(a=> !a.Archived).ToList();
                    foreach (Contractor item in cons)
                    {
                        contractors.Add(item);
                    }
                    foreach (var item in liveActivities)
                    {
                        activities.Add(item);
                    }
                    foreach (var item in sortedActivities)
                    {
                        allActivities.Add(item);
                    }
                }
                catch (Exception ex)
                {
                    Message = "ERROR!! " + ex.Message;
                    // Keeps the error visible for five seconds before Message is cleared.
                    await Task.Delay(5000);
                }
                Message = null;
            }
        }

        private async void onPeriodChanged((DateTime fromDate, DateTime toDate) period)
        {
            startTime = period.fromDate;
            endTime = period.toDate;

            await filterChanged();
        }

        private async Task runQuery(DateTime startTime, DateTime endTime, int? contractorId)
        {
            // Quick check before the lock; the check inside the lock stops two callers both
            // setting IsWorking. A period change made while busy is loaded when the running load
            // ends.
            if (!hasBegun || periodVM.IsWorking) return;
            lock (lockObj)
            {
                if (periodVM.IsWorking)
                    return;
                periodVM.IsWorking = true;
            }
            raise();
            // loadLists shows its own message, and "Loading..." replaces it afterwards.
            await loadLists();
            Message = "Loading...";
            try
            {
                Task taskPick = loadPicks(startTime, endTime, false);
                await Task.WhenAll(taskPick);
            }
            catch (Exception ex)
            {
                Message = "ERROR!! " + ex.Message;
                await Task.Delay(5000);
            }

            periodVM.IsWorking = false;
            raise();
            Message = null;
            // Compares the range this call loaded with the latest request. For example, while week
            // A is loading the user picks week B; the fields become B and that call returns at
            // once because the load is busy. When A finishes, this mismatch starts a load for B.
            if (startTime != this.startTime || endTime != this.endTime)
                await filterChanged();
        }

        private async Task filterChanged()
        {
            var contFilter = readContractorFilter();
            await runQuery(startTime, endTime, contFilter);
        }

        /// <summary>
        /// Null when the contractor view has no current Contractor.
        /// </summary>
        private int? readContractorFilter()
            => (ContractorList.CurrentItem as Contractor)?.Id;


        private async Task loadPicks(DateTime from, DateTime to, bool refresh)
        {
            // Clears the old rows up front so the previous period's figures are not shown while
            // the fetch runs.
            PickStats.Clear();
            DailyPickings.Clear();
            PickMessage = "loading...";
            var stats = await pickStatsQuery.GetDateRangeAsync(from, to, refresh);
            // The period changed during the fetch, so the result is dropped; the lists stay empty
            // and PickMessage stays "loading..." until runQuery's follow-up load fills them.
            if (from != startTime || to != endTime)
            {
                return;
            }
            // Orders the day rows by division, unit, rate, then date.
            var dpidRows = DailyPickingDto.FromStats(stats)
                .OrderBy(a => a.DivisionCode)
                .ThenBy(a => a.UnitName)
                .ThenBy(a => a.Rate)
                .ThenBy(a => a.WorkDate);

            DailyPickings.Clear();
            foreach (var item in dpidRows)
            {
                DailyPickings.Add(item);
            }

            // Yields one entry per distinct location and division pair, so a location name that
            // appears under two divisions is totalled twice, once for each division.
            var idList = stats
                .Select(a => (a.LocationName, a.DivisionCode))
                .Distinct()
                .OrderBy(a => a.DivisionCode)
                .ThenBy(a => a.LocationName);
            // All groups are computed into this list first, and PickStats is refilled only after
            // every group is built.
            var newList = new List<FarmPickStat>();


            foreach (var dloc in idList)
            {
                // A zero total quantity counts as int.MaxValue in the divisor, so a unit with nothing
                // picked gives a cost per unit near zero instead of dividing by zero. E.g. cost
                // 500 over 0 kg gives 500 / 2147483647. Rows with zero quantity add nothing to a
                // nonzero total.
                var future = stats.Where(a => a.LocationName == dloc.LocationName && a.DivisionCode == dloc.DivisionCode)
                    .SelectMany(a => a.UnitStats)
                    .GroupBy(a => new { a.UnitName })
                    .Select(g => new FarmPickStat(dloc.LocationName, dloc.DivisionCode, g.Key.UnitName,
                        KgsPicked: g.Sum(p => p.KgsPicked),
                        OutersPicked: g.Sum(p => p.OutersPicked),
                        InnersPicked: g.Sum(p => p.InnersPicked),
                        Cost: g.Sum(p => p.Cost),
                        CostPerKg: g.Sum(p => p.Cost) / (g.Sum(p => p.KgsPicked) is 0 ? int.MaxValue : g.Sum(p => p.KgsPicked)),
                        CostPerOuter: g.Sum(p => p.Cost) / (g.Sum(p => p.OutersPicked) is 0 ? int.MaxValue : g.Sum(p => p.OutersPicked)),
                        CostPerInner: g.Sum(p => p.Cost) / (g.Sum(p => p.InnersPicked) is 0 ? int.MaxValue : g.Sum(p => p.InnersPicked))
                        )
                    )
                    .OrderBy(a => a.UnitName);
                newList.AddRange(future);
            }

            PickStats.Clear();
            foreach (var item in newList)
            {
                PickStats.Add(item);
            }
            // Clears the loading text once both lists are filled.
            PickMessage = $"";
        }
    }
}
