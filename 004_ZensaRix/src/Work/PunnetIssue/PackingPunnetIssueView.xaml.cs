using System;
using Yummy.Client.UI;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reactive.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using Yummy.Contractors;
using Yummy.Employees;
using Yummy.List;
using Yummy.Packing.PunnetIssue;
using Yummy.Payroll;
using Yummy.Types;
using ZensaRix.Shell;

namespace ZensaRix.Work.PunnetIssue
{
    /// <summary>
    /// Interaction logic for PackingPunnetIssueView.xaml
    /// </summary>
    public partial class PackingPunnetIssueView : UserControl
    {
        public PackingPunnetIssueView()
        {
            this.InitializeComponent();
        }
    }

    public class PackingPunnetIssueViewModel : NavigationViewModelBase, ILoadByDate, IDisposable
    {
        public ObservableCollection<Location> ActiveLocations { get; private set; } = new();

        public PackingPunnetIssueViewModel()
        {

        }

        public PackingPunnetIssueViewModel(Yummy.Packing.PunnetIssue.IPunnetIssueQuery punnetIssueQuery, IEmployeeQuery employeeQuery, Yummy.List.IPunnetTypeQuery punnetTypeQuery, Yummy.Types.IMessageStream stream, Yummy.App.FarmAppSettings appSettings, IContractorQuery contractorQuery, Yummy.List.ILocationQuery locationQuery)
        {
            this.punnetIssueQuery = punnetIssueQuery;
            this.messageStream = stream;
            this.employeeQuery = employeeQuery;
            this.punnetTypeQuery = punnetTypeQuery;
            this.appSettings = appSettings;
            this.contractorQuery = contractorQuery;
            this.locationQuery = locationQuery;

            PissuStatusVM = new PissuStatusViewModel(messageStream, punnetIssueQuery, appSettings);
            PissuSheetVM = new PissuSheetViewModel(messageStream, appSettings.Org);
            PissuDayVM = new PissuDayViewModel(messageStream, appSettings.Org);

            subscriptions.Add(PissuStatusVM.GoDeep.Subscribe(this.onGoDeep));
            subscriptions.Add(PissuStatusVM.Refresh.Subscribe(this.onRefresh));

            subscriptions.Add(PissuSheetVM.GoDay.Subscribe(this.onGoDay));

            subscriptions.Add(PissuSheetVM.StateChanged.Subscribe(this.onSheetDone));
            subscriptions.Add(PissuDayVM.StateChanged.Subscribe(di =>
                {
                    if (di == ScreenStates.Done)
                        this.onGoDeep(false);
                }));


            this.OnPropertyChanged("PissuStatusVM");
            ScreenState = PissuScreenStates.Status;

            LoadWeekCommand = new Prism.Commands.DelegateCommand<string>(this.ExecuteLoadWeek);
            ChooseLocationCommand = new Prism.Commands.DelegateCommand<object>(this.ExecuteChooseLocation);
        }

        public bool ShowLoading
        {
            get { return isLoading; }
            set
            {
                isLoading = value;
                this.OnPropertyChanged("ShowLoading");
            }
        }

        public bool ShowStatus { get { return this.screenState == PissuScreenStates.Status; } }

        public bool ShowSheet { get { return this.screenState == PissuScreenStates.Sheet; } }

        public bool ShowDay { get { return this.screenState == PissuScreenStates.Day; } }

        public YummyWeek WorkWeek { get; private set; }

        public PissuStatusViewModel PissuStatusVM { get; private set; }

        public PissuSheetViewModel PissuSheetVM { get; private set; }

        public PissuDayViewModel PissuDayVM { get; private set; }

        public string StatusMessage { get; private set; }

        public DateTime StartDate { get; private set; }
        public DateTime EndDate { get; private set; }

        public DateTime SelectedWeek
        {
            get { return selectedWeek; }
            set
            {
                selectedWeek = value;
                OnPropertyChanged("SelectedWeek");
            }
        }

        public PissuScreenStates ScreenState
        {
            get { return screenState; }
            set
            {
                if (value != this.screenState)
                {
                    this.screenState = value;
                    raise();
                }
            }
        }

        public Location SelectedLocation { get; private set; }

        public Prism.Commands.DelegateCommand<string> LoadWeekCommand { get; private set; }

        public Prism.Commands.DelegateCommand<object> ChooseLocationCommand { get; private set; }

        private async void ExecuteLoadWeek(string direction)
        {
            switch (direction)
            {
                case "Forward":
                    // SelectedWeek is changed first, so the week picker updates at once, and then
                    // the query reloads that week.
                    this.SelectedWeek = YummyWeek.FromDate(this.SelectedWeek).GetNextWeek().Date;
                    await this.RunQuery(YummyWeek.FromDate(this.SelectedWeek));
                    break;

                case "Backwards":

                    this.SelectedWeek = YummyWeek.FromDate(this.SelectedWeek).GetLastWeek().Date;
                    await this.RunQuery(YummyWeek.FromDate(this.SelectedWeek));
                    break;

                default:
                    break;
            }
        }

        private async void ExecuteChooseLocation(object location)
        {
            var l = location as Location;
            this.SelectedLocation = l;

            raise();
            await this.ReDisplay();
        }

        public override string Title { get { return "Punnet Issue"; } }

        #region Methods

        public Task RunQuery(DateTime workDate)
        {
            var week = YummyWeek.FromDate(workDate);
            return this.RunQuery(week);
        }

        private PayRunState payRunState = PayRunState.Finalised;

        public async Task RunQuery(YummyWeek week)
        {
            this.ShowLoading = true;

            this.WorkWeek = week;
            this.StartDate = week.Date;
            // The week covers seven days, so EndDate is the sixth day after the start, for example
            // a start on the 1st gives an end on the 7th.
            this.EndDate = this.StartDate.AddDays(6);

            // The locations are cleared before loading so the old week's locations do not stay
            // visible while the new week loads.
            this.ActiveLocations.Clear();
            raise();
            await LoadLists();

            //Did we get a message to choose another week yet?
            if (this.WorkWeek != week)
                return;

            this.payRunState = await this.punnetIssueQuery.GetPayRunStateAsync(week);
            // This sets ScreenState back to Sheet or Status based on goDeep, so a Day view is left
            // when the week reloads. Its return value is not used.
            await this.DeterminePayrunState(week);

            //Did we get a message to choose another week yet?
            if (this.WorkWeek != week)
                return;

            //Get the events for the week that we are handling
            var packingPunnets = await this.punnetIssueQuery.GetPackingPunnetsAsync(week);

            //Did we get a message to choose another week yet?
            if (this.WorkWeek != week)
                return;


            weekPackingPunnets = packingPunnets.ToArray();

            //Did we get a message to choose another week yet?
            if (this.WorkWeek != week)
                return;

            foreach (var locationEvents in from p in this.weekPackingPunnets
                                           where p.LocationId != null
                                           group p by p.LocationId into g
                                           select new { LocationId = g.Key, Punnets = g.ToArray() })
            {
                // First throws if an event's location id is not in the location list loaded once
                // by LoadLists. Events with no location are left out of the grouping, so they
                // never produce a location tab.
                this.ActiveLocations.Add(this.allLocations.First(l => l.Id == locationEvents.LocationId.Value));
            }

            // When the week has no located events, SelectedLocation becomes null and no punnets show.
            this.SelectedLocation = this.ActiveLocations.FirstOrDefault();
            this.StatusMessage = null;
            await this.ReDisplay();

            //Did we get a message to choose another week yet?
            if (this.WorkWeek != week)
                return;

            this.ShowLoading = false;

            raise();
        }

        private async Task ReDisplay()
        {
            if (this.WorkWeek == null)
                return;

            var week = this.WorkWeek;
            // This depends on weekPackingPunnets and SelectedLocation already being set by
            // RunQuery. The pay config and packer weeks are built from the selected location's
            // events and the sheet's own overrides, which name no location.
            var packingPunnets = this.weekPackingPunnets.Where(a=>a.LocationId == this.SelectedLocation?.Id || a.LocationId == null).ToArray();

            //Create the pay run
            PunnetIssuePayRunConfig payconfig = PissuTools.ScanForConfig(this.WorkWeek, this.allEmployees, this.allPunnetTypes, packingPunnets);

            //Work out the week data using the events in the week and the config settings
            var packerWeeks = EmployeePunnetIssueWeek.FromEvents(payconfig, packingPunnets, this.allContractors, this.appSettings.YummyUser.Username, this.appSettings.StationName, this.appSettings.Org.Code);

            // In the Day state nothing is loaded here; the day view model is only driven through
            // its own messages.
            switch (this.ScreenState)
            {
                case PissuScreenStates.Loading:
                    break;

                case PissuScreenStates.Status:
                    // The status view is given every event for the week across all locations,
                    // while packerWeeks covers only the selected location.
                    this.PissuStatusVM.Load(week, payconfig, this.payRunState, packerWeeks, this.weekPackingPunnets, this.allPunnetTypes, this.allEmployees, this.allContractors);
                    break;

                case PissuScreenStates.Sheet:
                    this.PissuSheetVM.Load(week, payconfig, packerWeeks, this.allPunnetTypes);
                    break;

                default:
                    break;
            }
        }

        private async void onGoDeep(bool deep)
        {
            // True means the data is already loaded and only the sheet is shown. False means
            // returning from the sheet or day view, which reloads the whole week so the status
            // shows any edits.
            goDeep = deep;

            //if go deep was pressed, don't reload the data because it is already loaded
            if (goDeep)
            {
                this.ScreenState = PissuScreenStates.Sheet;
                await ReDisplay();
            }
            else
            {
                this.ShowLoading = true;
                raise();
                await RunQuery(WorkWeek);
                this.ShowLoading = false;
            }


            raise();
        }

        private async void onGoDay(DateTime day)
        {
            //Force the day view to show
            this.ScreenState = PissuScreenStates.Day;
            //redisplay the data that is already loaded
            await ReDisplay();
            //Show loading whilst we refresh the full week of data
            this.ShowLoading = true;
            this.raise();
            //refresh the data with the week data, because when we were in the Day view, the selected date will have changed
            await RunQuery(this.WorkWeek);
            // The reload sets the screen back to Sheet or Status, so the day view is shown again.
            this.ScreenState = PissuScreenStates.Day;
            this.ShowLoading = false;
            raise();
        }

        private async void onRefresh(bool ok)
        {
            await RunQuery(WorkWeek);
        }

        /// <summary>
        /// The user exited the sheet using the back button
        /// We load a new status screen
        /// </summary>
        /// <param name="newState"></param>
        private void onSheetDone(ScreenStates newState)
        {
            if (newState == ScreenStates.Done)
                this.onGoDeep(false);
        }

        /// <summary>
        /// Shows the payrun state as the status message,
        /// then sets the screenstate to be a status or sheet
        /// </summary>
        /// <param name="week"></param>
        private async Task<PissuScreenStates> DeterminePayrunState(YummyWeek week)
        {
            //if the week has been changed since the query was run, don't show it
            if (this.WorkWeek == null || !this.WorkWeek.Equals(week))
                return PissuScreenStates.Loading;

            this.StatusMessage = this.payRunState.ToString();
            this.OnPropertyChanged("StatusMessage");

            // The value comes from the last onGoDeep call, so after drilling into the sheet, later
            // reloads open the sheet again rather than the status view.
            return this.ScreenState = goDeep ? PissuScreenStates.Sheet : PissuScreenStates.Status;
        }

        public override void OnNavigatedTo()
        {
            base.OnNavigatedTo();

            //Reset the week and run the query
            this.SelectedWeek = YummyWeek.FromDate(DateTime.Now).Date;
            // The task is not awaited, so navigation returns before the data has loaded. Any error
            // from the query is not observed here.
            this.RunQuery(YummyWeek.FromDate(this.SelectedWeek));
        }

        private async Task LoadLists()
        {
            // The lookup lists are loaded only once for the life of this view model and are not
            // refreshed when the week changes. The four queries run at the same time.
            if (allPunnetTypes == null)
            {
                var pT = this.punnetTypeQuery.GetAllAsync();
                var tE = this.employeeQuery.GetAllAsync();
                var tC = this.contractorQuery.GetAllAsync();
                var tL = this.locationQuery.GetAllAsync();

                allPunnetTypes = (await pT).ToArray();
                allEmployees = (await tE).ToArray();
                allContractors = (await tC).ToArray();
                allLocations = (await tL).ToArray();
            }
        }

        /// <summary>
        /// This raises change events for several properties at once, because most of them are set
        /// without notification.
        /// </summary>
        private void raise()
        {
            this.OnPropertyChanged("StatusMessage");
            this.OnPropertyChanged("WorkWeek");
            this.OnPropertyChanged("ShowLoading");
            this.OnPropertyChanged("ShowStatus");
            this.OnPropertyChanged("ShowSheet");
            this.OnPropertyChanged("ShowDay");
            this.OnPropertyChanged("StartDate");
            this.OnPropertyChanged("EndDate");
            this.OnPropertyChanged("SelectedLocation");
        }

        #endregion Methods

        #region IDispoable

        public void Dispose()
        {
            // A second call to Dispose does nothing. The subscriptions are removed before the
            // child view models are disposed.
            if (this.isDisposed)
                return;
            else
                this.isDisposed = true;

            foreach (var s in this.subscriptions)
            {
                s?.Dispose();
            }
            this.subscriptions.Clear();

            (this.PissuStatusVM as IDisposable)?.Dispose();
            (this.PissuSheetVM as IDisposable)?.Dispose();
            (this.PissuDayVM as IDisposable)?.Dispose();
        }

        #endregion IDispoable

        private Yummy.Packing.PunnetIssue.IPunnetIssueQuery punnetIssueQuery;
        private PissuScreenStates screenState;
        private readonly Yummy.App.FarmAppSettings appSettings;
        private readonly IEmployeeQuery employeeQuery;
        private readonly Yummy.List.IPunnetTypeQuery punnetTypeQuery;
        private readonly Yummy.Types.IMessageStream messageStream;
        private readonly IContractorQuery contractorQuery;
        private readonly Yummy.List.ILocationQuery locationQuery;
        //lists
        private PunnetType[] allPunnetTypes;
        private EmployeeSummary[] allEmployees;
        private Contractor[] allContractors;
        private Location[] allLocations;
        private PackingPunnet[] weekPackingPunnets;

        private DateTime selectedWeek = DateTime.Now;
        private bool isLoading;
        private bool goDeep;
        private readonly List<IDisposable> subscriptions = new();

        private bool isDisposed;
    }
}
