/*
 * Loads the punnet-packing piece sessions for a chosen date and its week, fills the piecemeal
 * activity, location and employee lists, and hosts an add-session sub-model whose saved batches
 * are sent as commands on the message stream. Load fetches sessions again only when the date falls
 * in a different week; otherwise it filters the cached week list down to the day. After the lists
 * load, the first Load creates AddPieceSessionVM and subscribes to its Saved stream, and later
 * calls only pass refreshed lists into it. raise then notifies the flags and dates that views bind
 * to.
 */
using System.Collections.ObjectModel;
using System.Linq;
using CommunityToolkit.Mvvm.ComponentModel;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Windows;
using System.Windows.Controls;
using Yummy.App;
using Yummy.Central;
using Yummy.Employees;
using Yummy.List;
using Yummy.Performance;
using Yummy.Types;
using Yummy.Work;


namespace ZensaRix.Performance.PerfPage
{
    public class PerfPieceOverviewModel : ObservableObject, IPerfOverview
    {
        private readonly ILightSessionQuery sessionQuery;
        private readonly IWorkQuery workQuery;
        private readonly ILocationQuery locationQuery;
        private readonly IEmployeeQuery employeeQuery;
        private readonly IMessageStream stream;
        private readonly IOrgConfigQuery configQuery;
        private OrgConfig config;
        private readonly FarmAppSettings farmApp;
        /// <summary>
        /// DaySessions holds the WeekSessions entries whose WorkDate equals WorkDate, in the same
        /// location-then-activity order.
        /// </summary>
        public ObservableCollection <LightSession> DaySessions { get; private set; } = new ObservableCollection<LightSession>();
        public ObservableCollection<LightSession> WeekSessions { get; private set; } = new ObservableCollection<LightSession>();
        public PerfPieceOverviewModel(ILightSessionQuery sessionQuery,
            IWorkQuery workQuery, IEmployeeQuery employeeQuery, 
            ILocationQuery locationQuery, IMessageStream messageStream, FarmAppSettings farmApp,
            IOrgConfigQuery configQuery)
        {
            this.sessionQuery = sessionQuery;
            this.workQuery = workQuery;
            this.employeeQuery = employeeQuery;
            this.locationQuery = locationQuery;
            this.configQuery = configQuery;
            this.stream = messageStream;
            this.farmApp = farmApp;
            this.activities = new ObservableCollection<TimesheetActivity>();
            this.locations = new ObservableCollection<Location>();
        }
        public DateTime WorkDate { get; private set; }
        public YummyWeek Week { get; private set; }
        public DateTime WeekDate => Week.StartDate;
        /// <summary>
        /// LoadLists replaces this with a new list each time, so the sub-model only sees the
        /// current list after UpdateLists or its constructor receives it.
        /// </summary>
        private List<EmployeeSummary> Employees = new();
        private string message;
        public string Message
        {
            get => message;
            set
            {
                message = value;
                OnPropertyChanged(nameof(Message));
            }
        }
        /// <summary>
        /// These computed flags raise no change events of their own; raise() sends them after each
        /// Load.
        /// </summary>
        public bool HasDaySessions => DaySessions.Count > 0;
        public bool HasWeekSessions => WeekSessions.Count > 0;
        public bool ShowAddInput => AddPieceSessionVM != null;
        public AddPieceSessionViewModel? AddPieceSessionVM { get; private set; }
        /// <summary>
        /// Also marks whether AddPieceSessionVM has been created, so the sub-model and its
        /// subscription are made only once.
        /// </summary>
        private IDisposable? addPieceSubscription;

        private ObservableCollection<TimesheetActivity> activities;
        private ObservableCollection<Location> locations;
        /// <summary>
        /// Static, so every instance shares it, and each instance's LoadLists clears and refills
        /// it.
        /// </summary>
        public static ObservableCollection<TimesheetActivity>? StaticPieceActivities { get; private set; }
        private bool isThinking = false;
        public bool IsThinking { 
            get => isThinking;
            set {
                isThinking = value;
                OnPropertyChanged(nameof(IsThinking));
            }
        }
        private Subject<ISessionStats> sessionSelectedSubject = new();
        public IObservable<ISessionStats> SessionSelected => sessionSelectedSubject.AsObservable();
        public async Task Load(DateTime workDate)
        {
            this.IsThinking = true;
            DaySessions.Clear();
            this.WorkDate = workDate;
            var week = YummyWeek.FromDate(WorkDate);

            // Week is compared by YummyWeek equality. For example, moving from Monday to Wednesday
            // of the same week skips the query and filters WeekSessions again.
            if (week != Week)
            {
                this.Week = week;
                WeekSessions.Clear();
                var r = await sessionQuery.GetSessionsAsync(Week.StartDate, Week.EndDate);
                if (r.Success)
                {
                    // Only PackingPunnet rows are kept. Day and week lists are filled in one pass
                    // over the sorted result. If the query fails, both lists stay empty for this
                    // week.
                    foreach (var item in r.Result.Where(a => a.Table == WorkSourceTable.PackingPunnet)
                        .OrderBy(a => a.LocationName).ThenBy(a => a.ActivityName))
                    {
                        if (item.WorkDate == WorkDate)
                            DaySessions.Add(item);
                        WeekSessions.Add(item);
                    }
                }
            }
            else
            {
                DaySessions.Clear();
                foreach (var item in WeekSessions)
                {
                    if (item.WorkDate == WorkDate)
                        DaySessions.Add(item);
                }
            }

            // An exception from list loading or sub-model setup is caught, so IsThinking is still
            // reset and raise still runs. If the first call throws before the sub-model is
            // assigned, AddPieceSessionVM stays null and ShowAddInput stays false.
            try
            {
                await LoadLists();
                if (addPieceSubscription == null)
                {
                    AddPieceSessionVM = new AddPieceSessionViewModel(this.Employees, activities, farmApp, locations);
                    this.addPieceSubscription = AddPieceSessionVM.Saved.Subscribe(AddRequestHandler);
                }
                else
                {
                    // Passes the freshly built Employees list and the refilled activity and
                    // location collections into the existing sub-model.
                    this.AddPieceSessionVM.UpdateLists(Employees, activities, locations);
                }
            }
            catch (Exception)
            {

            }
            this.IsThinking = false;
            raise();
            return;
        }
        public async Task Load(IEnumerable<ISessionStats> sessions)
        {

        }
        /// <summary>
        /// Activities and locations are requested together and awaited with WhenAll. Employees are
        /// fetched only after both have finished.
        /// </summary>
        private async Task LoadLists()
        {
            if (StaticPieceActivities == null)
                StaticPieceActivities = new ObservableCollection<TimesheetActivity>();
            var tA = workQuery.GetActivitiesAsync();
            var tL = locationQuery.GetAllAsync();
            await Task.WhenAll(tA, tL);
            var allacts = await tA;
            var locs = (await tL).OrderBy(a => a.Id);
            // Keeps activities flagged IsPiecemeal, ordered by Category, then Order, then
            // Description.
            var piecemealActivities = allacts.Where(a => a.IsPiecemeal).OrderBy(b => b.Category).ThenBy(c => c.Order).ThenBy(d => d.Description);
            // Both collections are cleared and refilled in place rather than replaced, so anything
            // holding these instances sees the new items.
            activities.Clear();
            StaticPieceActivities.Clear();
            foreach (var item in piecemealActivities)
            {
                activities.Add(item);
                StaticPieceActivities.Add(item);
            }
            locations.Clear();
            foreach (var item in locs)
            {
                locations.Add(item);
            }
            var emps = await employeeQuery.GetAllAsync();
            Employees = emps.ToList();
        }

        /// <summary>
        /// Only sends change notifications; the session collections and lists are left as they are.
        /// </summary>
        public void Clear()
        {
            raise();
        }

       
        private void raise()
        {
            OnPropertyChanged(nameof(HasDaySessions));
            OnPropertyChanged(nameof(HasWeekSessions));
            OnPropertyChanged(nameof(WorkDate));
            OnPropertyChanged(nameof(Week));
            OnPropertyChanged(nameof(WeekDate));
            OnPropertyChanged(nameof(ShowAddInput));
        }
        /// <summary>
        /// Async void because it is an observable callback; an exception thrown by SendAsync is
        /// caught here and reported in Message, and IsThinking is reset.
        /// </summary>
        private async void AddRequestHandler(PieceworkBatch batch)
        {
            IsThinking = true;
            // Each saved batch gets a new Guid as its command id.
            var command = new AddPiecemealBatchCommand(Guid.NewGuid(), batch);
            try
            {
                var message = await stream.SendAsync(command);

                if (message.Success)
                {
                    Message = "Successfully added";
                    Message = "Successfully added";
                    // The sub-model's CancelCommand is executed only after a successful send.
                    AddPieceSessionVM.CancelCommand.Execute();
                }
                else
                {
                    // A failed reply shows the text it carries; an exception is reported the same
                    // way below.
                    Message = "Error: " + message.Message;
                }
            }
            catch (Exception ex)
            {
                Message = "Error: " + ex.Message;
            }

            this.IsThinking = false;
        }
    }
}
