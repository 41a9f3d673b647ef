/*
 * A view model for one week of punnet issue. Load receives the week, pay-run state, the issue
 * rows, packing punnets, punnet types, employees and contractors. It keeps the lookups in fields,
 * refills the bound collections and then starts a background fetch of packed-versus-sold rows.
 * Most commands do nothing until WorkWeek is set. GoSheet signals subscribers through GoDeep, and
 * the two report commands build a CSV file and open it through the shell. ReportMessage acts as a
 * busy flag: while it holds text, CanReport disables both report commands, and raise() republishes
 * it along with the command states. PotentialPacker wraps an employee with an include flag and
 * state text for display.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using Prism.Commands;
using Punfai.Report;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Threading.Tasks;
using System.Windows.Data;
using Yummy.App;
using Yummy.Client.UI;
using Yummy.Contractors;
using Yummy.Employees;
using Yummy.List;
using Yummy.Packing.PunnetIssue;
using Yummy.Payroll;
using Yummy.Types;

namespace ZensaRix.Work.PunnetIssue
{
    /// <summary>
    /// Commands read state that only Load fills, so before Load each handler returns early on a
    /// null WorkWeek.
    /// </summary>
    public class PissuStatusViewModel : NavigationViewModelBase
    {
        /// <summary>
        /// Injected once by the main constructor; the parameterless constructor leaves these null.
        /// </summary>
        private readonly IMessageStream messageStream;
        private readonly IPunnetIssueQuery punnetIssueQuery;
        private readonly FarmAppSettings farmApp;

        /// <summary>
        /// Set by Load and read by the report handlers; packingPunnets stays null until Load runs,
        /// and both report handlers check for that.
        /// </summary>
        private PayRunState payRunState;
        private IEnumerable<EmployeeSummary> allEmployees;
        private IEnumerable<Contractor> contractors;
        private IEnumerable<PackingPunnet> packingPunnets;

        /// <summary>
        /// Exposed only through AsObservable, so subscribers can listen but cannot push values into
        /// these subjects.
        /// </summary>
        private Subject<bool> goDeepSubject = new Subject<bool>();
        private Subject<bool> refreshSubject = new Subject<bool>();

        /// <summary>
        /// Creates no commands or collections, yet Load and raise() both use them, so loading needs
        /// the other constructor.
        /// </summary>
        public PissuStatusViewModel() { }

        public PissuStatusViewModel(IMessageStream stream, IPunnetIssueQuery punnetIssueQuery, FarmAppSettings farmApp)
        {
            this.messageStream = stream;
            this.punnetIssueQuery = punnetIssueQuery;
            this.farmApp = farmApp;

            AddPackerCommand = new DelegateCommand(ExecuteAddPacker);
            AddPunnetTypeCommand = new DelegateCommand(ExecuteAddPunnet);
            GoSheetCommand = new DelegateCommand(ExecuteGoSheet);
            // Both report commands share CanReport, so they are enabled or disabled together
            // whenever raise() calls RaiseCanExecuteChanged.
            ReportHistoryCommand = new DelegateCommand(ExecuteReportHistory, CanReport);
            ReportTotalsCommand = new DelegateCommand(ExecuteReportTotals, CanReport);

            // These collections are created once and later cleared and refilled rather than
            // replaced, so bindings keep the same instances.
            ActivePunnets = new ObservableCollection<PunnetType>();
            PissuData = new ObservableCollection<EmployeePunnetIssueWeek>();
            PackedVsSoldPunnets = new ObservableCollection<dynamic>();
            OverwriteExistingOpenings = false;
        }

        // -------------------------------------------------------------------------
        //  Observable properties
        // -------------------------------------------------------------------------

        public YummyWeek WorkWeek { get; private set; }

        public ObservableCollection<EmployeePunnetIssueWeek> PissuData { get; private set; }

        /// <summary>
        /// PunnetTypes present in the current pay run.
        /// </summary>
        public ObservableCollection<PunnetType> ActivePunnets { get; private set; }

        /// <summary>
        /// All PunnetTypes available for adding.
        /// </summary>
        public ObservableCollection<PunnetType> AllPunnetTypes { get; private set; }

        /// <summary>
        /// Holds whatever rows GetPackedVsSoldAsync returns, typed dynamic, and is filled only by
        /// loadOtherData.
        /// </summary>
        public ObservableCollection<dynamic> PackedVsSoldPunnets { get; private set; }

        /// <summary>
        /// View over AllPunnetTypes.
        /// </summary>
        public ListCollectionView AllPunnetsCV { get; private set; }

        /// <summary>
        /// Raw text typed by the operator; ExecuteAddPacker resolves it against allEmployees.
        /// </summary>
        public string PackerIdText { get; set; }

        public string RollOverStatusMessage { get; private set; }

        public IObservable<bool> GoDeep { get { return goDeepSubject.AsObservable(); } }
        public IObservable<bool> Refresh { get { return refreshSubject.AsObservable(); } }

        public bool OverwriteExistingOpenings { get; set; }

        /// <summary>
        /// Null or empty means idle; "loading..." is set while a report is being built.
        /// </summary>
        public string ReportMessage { get; private set; }

        // -------------------------------------------------------------------------
        //  Commands
        // -------------------------------------------------------------------------

        public DelegateCommand AddPunnetTypeCommand { get; private set; }
        public DelegateCommand AddPackerCommand { get; private set; }
        public DelegateCommand GoSheetCommand { get; private set; }
        public DelegateCommand ReportHistoryCommand { get; private set; }
        public DelegateCommand ReportTotalsCommand { get; private set; }

        // -------------------------------------------------------------------------
        //  Command handlers
        // -------------------------------------------------------------------------

        private bool CanExecuteInitialise()
        {
            // True only after Load has assigned a week.
            return WorkWeek != null;
        }

        private void ExecuteAddPacker()
        {
            if (WorkWeek == null)
            {
                return;
            }

            // The text is parsed against the loaded employee list, and an empty result stops the
            // handler before First() could throw.
            var empNos = PissuUITools.ParseEmployeeIdInputText(allEmployees, PackerIdText);
            if (empNos.Count() == 0)
            {
                return;
            }

            var packerNo = empNos.First();
        }

        private void ExecuteAddPunnet()
        {
            if (WorkWeek == null)
            {
                return;
            }

            // The selector's current item in the view over AllPunnetTypes; anything that is not a
            // PunnetType ends the handler.
            var pun = AllPunnetsCV.CurrentItem as PunnetType;
            if (pun == null)
            {
                return;
            }

            // A type already in ActivePunnets, matched by PunnetTypeId, is not handled again.
            if (ActivePunnets.Any(a => a.PunnetTypeId == pun.PunnetTypeId))
            {
                return;
            }
        }

        private void ExecuteGoSheet()
        {
            if (WorkWeek == null)
            {
                return;
            }

            goDeepSubject.OnNext(true);
        }

        /// <summary>
        /// async void because DelegateCommand takes a void handler; an exception after the first
        /// await is caught here and ReportMessage is cleared.
        /// </summary>
        private async void ExecuteReportHistory()
        {
            if (WorkWeek == null || packingPunnets == null)
            {
                return;
            }

            // Setting the message and raising before the first await disables both report
            // commands, so a second click cannot start another run.
            ReportMessage = "loading...";
            raise();

            try
            {
                // The week's date in yyyy-MM-dd form keeps each week's history file distinct.
                var filename = $"Punnet Issue History {WorkWeek.Date:yyyy-MM-dd}.csv";
                PissueReporter r = await PissueReporter.Create(farmApp.OutputFolder, farmApp.Logger);
                // Each packing punnet is turned into a display model using the employee,
                // punnet-type and contractor lookups stored by Load.
                var dispPunnets = packingPunnets.Select(a => PackingPunnetDisplayVM.From(a, allEmployees, AllPunnetTypes, contractors)).ToArray();
                var file = await r.HistorySheet(dispPunnets, filename);

                // UseShellExecute makes the operating system open the CSV with its associated
                // application instead of trying to run it.
                System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo(file) { UseShellExecute = true });
            }
            catch (Exception ex)
            {
                // The error is logged but not rethrown, so control always reaches the lines that
                // clear ReportMessage.
                farmApp.Logger.Error(ex);
            }

            // Clearing the message and raising again re-enables both report commands.
            ReportMessage = null;
            raise();
        }

        private async void ExecuteReportTotals()
        {
            if (WorkWeek == null || packingPunnets == null)
            {
                return;
            }

            ReportMessage = "loading...";
            raise();

            try
            {
                // The season is worked out from the week date and the organisation's season start
                // month, and totals cover the whole season's date range.
                var season = YummySeason.FromDate(WorkWeek.Date, farmApp.Org.SeasonStartMonth);
                var filename = $"Punnet Issue Totals {season}.csv";
                var totals = await punnetIssueQuery.GetPackerTotalsAsync(season.StartDate, season.EndDate);
                PissueReporter r = await PissueReporter.Create(farmApp.OutputFolder, farmApp.Logger);
                var file = await r.PackerTotals(totals, AllPunnetTypes, allEmployees, filename);

                System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo(file) { UseShellExecute = true });
            }
            catch (Exception ex)
            {
                farmApp.Logger.Error(ex);
            }

            ReportMessage = null;
            raise();
        }

        private bool CanReport()
        {
            return string.IsNullOrEmpty(ReportMessage);
        }

        // -------------------------------------------------------------------------
        //  Helpers
        // -------------------------------------------------------------------------

        private (bool lockScreen, string message) getStatusMessage()
        {
            // Returns whether the screen is locked and the message to show; only a current week
            // whose pay run is neither NotApplicable nor Paid locks it.
            if (WorkWeek == null)
            {
                return (false, "No current week");
            }
            if (payRunState == PayRunState.NotApplicable)
            {
                return (false, "No packing data");
            }
            if (payRunState == PayRunState.Paid)
            {
                return (false, "Paid");
            }
            return (true, "");
        }

        // -------------------------------------------------------------------------
        //  Load
        // -------------------------------------------------------------------------

        public void Load(YummyWeek week, PunnetIssuePayRunConfig config, PayRunState payRunState,
            IEnumerable<EmployeePunnetIssueWeek> pissu,
            IEnumerable<PackingPunnet> packingPunnets,
            IEnumerable<PunnetType> allPunnets,
            IEnumerable<EmployeeSummary> allEmployees,
            IEnumerable<Contractor> contractors)
        {
            // Kept for later use by the report handlers and the packer parser.
            this.payRunState = payRunState;
            this.allEmployees = allEmployees;
            this.contractors = contractors;
            this.packingPunnets = packingPunnets;

            // A new collection and view are built on every Load, so raise() must announce
            // AllPunnetsCV for bindings to pick up the new instance.
            AllPunnetTypes = new ObservableCollection<PunnetType>(allPunnets);
            AllPunnetsCV = new ListCollectionView(AllPunnetTypes);

            // Cleared first so rows from a previous week never mix with the new ones.
            ActivePunnets.Clear();
            PissuData.Clear();

            foreach (var punnetType in config.PunnetTypes)
            {
                ActivePunnets.Add(punnetType);
            }

            foreach (var p in pissu)
            {
                PissuData.Add(p);
            }

            // WorkWeek is assigned only after the collections are filled, so the guard checks see
            // the new week with its data already in place.
            WorkWeek = week;
            raise();

            // The returned task is not awaited, so Load returns before the packed-versus-sold rows
            // arrive.
            loadOtherData();
        }

        private async Task loadOtherData()
        {
            // Captures the week at call time so it can be compared with WorkWeek after the await.
            var week = YummyWeek.FromDate(WorkWeek.Date);
            // Cleared before the query, so the previous week's rows disappear at once rather than
            // after the fetch.
            PackedVsSoldPunnets.Clear();
            var psv = await punnetIssueQuery.GetPackedVsSoldAsync(week);
            // When WorkWeek no longer equals the captured week because another Load ran meanwhile,
            // the results are dropped instead of being shown against the wrong week.
            if (week != WorkWeek) // if the context has changed while this was running, things will be wrong
            {
                return;
            }
            foreach (var a in psv)
            {
                PackedVsSoldPunnets.Add(a);
            }
        }

        /// <summary>
        /// Only these three properties are announced; the observable collections raise their own
        /// change events.
        /// </summary>
        private void raise()
        {
            this.OnPropertyChanged("WorkWeek");
            this.OnPropertyChanged("AllPunnetsCV");
            this.OnPropertyChanged("ReportMessage");

            ReportHistoryCommand.RaiseCanExecuteChanged();
            ReportTotalsCommand.RaiseCanExecuteChanged();
        }
    }

    // --------------------------------------------------------------------------------
    //  Display model for a packer that may be added
    // --------------------------------------------------------------------------------
    public class PotentialPacker
    {
        public EmployeeSummary Employee { get; private set; }
        public PotentialPackerState State { get; private set; }
        public bool IsIncluded { get; set; }

        public PotentialPacker(EmployeeSummary employee, PotentialPackerState state)
        {
            this.Employee = employee;
            this.State = state;
            // A new packer starts out included until DontInclude is called.
            this.IsIncluded = true;
        }

        /// <summary>
        /// Known states map to short labels, and any other state shows as an empty string.
        /// </summary>
        public string StateDescription
        {
            get
            {
                switch (State)
                {
                    case PotentialPackerState.Active: return "active";
                    case PotentialPackerState.HasBalance: return "active last week";
                    case PotentialPackerState.New: return "new";
                    default: return "";
                }
            }
        }

        /// <summary>
        /// Marks this packer as not included.
        /// </summary>
        public void DontInclude()
        {
            IsIncluded = false;
        }
    }
}
