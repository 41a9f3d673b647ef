/*
 * Serves the Super page: it loads the contractor list once on navigation, narrows it to
 * contractors active in the chosen period, and reruns the super-record query whenever the period
 * or the selected contractor changes. Each query refreshes two pieces of shared state that the
 * commands then use: the superRecords list and the employer's defaultFund. Validation messages go
 * out through messageSubject to the view's log, where the string "clear" empties the log instead
 * of being shown. The commands export the loaded records as a CSV or SAFF file, repair invalid
 * records using the default fund, or post a new default fund through the commander.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Threading.Tasks;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Data;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using Prism.Commands;
using Yummy.Client;
using Yummy.Client.UI;
using Yummy.Payroll;
using Yummy.Contractors;
using Contractor = Yummy.Contractors.Contractor; // not Talredex.Workplace.Contractor
using Yummy.App;
using ZensaRix.CommonViews;
using Yummy.Types;
using Yummy.Reporter.Payroll;
using Talredex.Client;
using Talredex.Workplace;

namespace ZensaRix.Payroll {
    public class SuperPageViewModel : NavigationViewModelBase {
        private readonly PeriodViewModel periodNavigator;
        private readonly int seasonStartMonth;
        private readonly FarmAppSettings farmApp;
        private string message;
        /// <summary>
        /// Each string pushed here is appended to the view's log. The literal "clear" resets the
        /// log, which is why the queries and exports push it before writing new messages.
        /// </summary>
        private readonly Subject<string> messageSubject = new Subject<string>();
        private ISuperQuery superQuery;
        private IContractorQuery contractorQuery;
        private Yummy.Logging.ILoggerFacade logger;
        /// <summary>
        /// Null when the employer has no default fund recorded. RunQuery and ExecuteSetDefaultFund
        /// assign it. Fix refuses to run while it is null, and SAFF then passes a null USI.
        /// </summary>
        private SuperFund defaultFund;
        private readonly Commander commander;
        private string newDefaultFundUsi;
        public override string Title { get { return "Super"; } }

        /// <summary>
        /// Gives the record list one fixed record. It sets no query services, commands or
        /// contractor view, and does not hook the period navigator.
        /// </summary>
        public SuperPageViewModel() {
            periodNavigator = new PeriodViewModel();
            periodNavigator.ShowDay = false;
            periodNavigator.ShowWeek = true;
            periodNavigator.ShowQuarter = true;
            superRecords = new ObservableCollection<EmployeeSuperRecord>();
            SuperRecordsCV = new ListCollectionView(superRecords);
            superRecords.Add(new EmployeeSuperRecord(19291, DateTime.Now, DateTime.Now, DateTime.Now, DateTime.Now, 100, "", "Billy", "Willis", "", "m", DateTime.Now, "1234567890", "", "", "",
                    "", "", "Super Fun", "3214", "X1234", "4", 1, "Hard Workers", "dude@work", "040101010"));
        }

        /// <summary>
        /// Hooks PeriodChanged before calling SetPeriod, and opens the navigator on the week that
        /// contains the date seven days ago, using YummyWeek's From and To.
        /// </summary>
        public SuperPageViewModel(FarmAppSettings farmApp,ISuperQuery superQuery, IContractorQuery contractorQuery,
                    Yummy.Logging.ILoggerFacade logger, Commander commander = null) {
            this.superQuery = superQuery;
            this.contractorQuery = contractorQuery;
            this.logger = logger;
            this.commander = commander;
            this.seasonStartMonth =farmApp.Org.SeasonStartMonth;
            this.farmApp = farmApp;
            periodNavigator = new PeriodViewModel();
            periodNavigator.PeriodChanged.Subscribe((period) => { onPeriodChanged(period); });
            periodNavigator.ShowDay = false;
            periodNavigator.ShowWeek = true;
            periodNavigator.ShowQuarter = true;
            periodNavigator.Add24HoursToEndTime = false;
            var curQuarter = YummyYear.GetQuarter(DateTime.Now.AddMonths(-3));
            var startOfWeek = YummyWeek.FromDate(DateTime.Now.AddDays(-7));
            periodNavigator.SetPeriod(startOfWeek.From, startOfWeek.To);

            MakeSuperCommand = new DelegateCommand(ExecuteMakeSuper);
            MakeSaffCommand = new DelegateCommand(ExecuteMakeSaff);
            FixSuperCommand = new DelegateCommand(ExecuteFixSuper);
            SetDefaultFundCommand = new DelegateCommand(ExecuteSetDefaultFund);
           contractors = new ObservableCollection<Contractor>();
            ContractorsCV = new ListCollectionView(contractors);
            // Selecting a contractor reruns the query for the current period. setPeriod detaches
            // this handler while it rebuilds the list.
            ContractorsCV.CurrentChanged += ContractorsCV_CurrentChanged;
            superRecords = new ObservableCollection<EmployeeSuperRecord>();
            SuperRecordsCV = new ListCollectionView(superRecords);

        }

        /// <summary>
        /// User interface for information messages
        /// </summary>
        public string Message {
            get {
                return message;
            }
            set {
                message = value;
                OnPropertyChanged("Message");
            }
        }
        public PeriodViewModel PeriodNavigator { get { return periodNavigator; } }

        public ListCollectionView ContractorsCV { get; private set; }
        /// <summary>
        /// Shows the working state on the navigator while RunQuery loads the current period's
        /// records for the selected item, which may be null.
        /// </summary>
        private async void ContractorsCV_CurrentChanged(object? sender, EventArgs e) {
            periodNavigator.IsWorking = true;
            await RunQuery(periodNavigator.FromDate, periodNavigator.ToDate, getContractor());
            periodNavigator.IsWorking = false;
        }

        public ListCollectionView SuperRecordsCV { get; private set; }

        /// <summary>
        /// The text stream shown in the message log
        /// </summary>
        public IObservable<string> MessageReceived { get { return messageSubject.AsObservable(); } }

        public string DefaultFundDisplay {
            get {
                // For example, a fund named "Acme Super" with USI "ABC123" displays as "Default
                // fund: Acme Super (ABC123)".
                return defaultFund is null ? "No default fund set" : $"Default fund: {defaultFund.SuperFundName} ({defaultFund.USI})";
            }
        }

        public string NewDefaultFundUsi {
            get { return newDefaultFundUsi; }
            set { newDefaultFundUsi = value; OnPropertyChanged("NewDefaultFundUsi"); }
        }

        public DelegateCommand MakeSuperCommand { get; private set; }
        public DelegateCommand MakeSaffCommand { get; private set; }
        public DelegateCommand FixSuperCommand { get; private set; }
        public DelegateCommand SetDefaultFundCommand { get; private set; }
        /// <summary>
        /// Does nothing when no records are loaded. Otherwise it writes the displayed records to a
        /// CSV in the output folder, pauses half a second, then lets the shell open the file with
        /// its associated program. Any launch failure is swallowed.
        /// </summary>
        private async void ExecuteMakeSuper() {
            if (superRecords.Count == 0) {
                return;
            }
            // build the csv
            var csvFile = await (await SuperReporter.Create(farmApp.OutputFolder, logger)).ContractorSuperCsv(superRecords);
            await Task.Delay(500);

            // Open it
            try {
                var psInfo = new System.Diagnostics.ProcessStartInfo(csvFile) {
                    UseShellExecute = true
                };
                System.Diagnostics.Process.Start(psInfo);
            }       catch (Exception) { }
        }

        /// <summary>
        /// Builds the SAFF export from the loaded records, the selected contractor, the navigator
        /// period and the default fund's USI. A failed build only shows its message and writes no
        /// file. On success, employer issues and exclusions are logged with prefixes, and the
        /// payload is written under the export's file name in the output folder before it is
        /// opened.
        /// </summary>
        private async void ExecuteMakeSaff() {
            if (superRecords.Count == 0) {
                return;
            }

            messageSubject.OnNext("clear");

            var result = SuperSaffExport.Build(superRecords.ToList(), getContractor(), periodNavigator.FromDate, periodNavigator.ToDate,
                                               defaultFund?.USI);
            if (!result.SuccessWithValue) {
                Message = result.Message;
                return;
            }

            var outcome = result.Value;
            foreach (var issue in outcome.EmployerIssueMessages) {
                messageSubject.OnNext($"employer: {issue}");
            }
            foreach (var excluded in outcome.ExclusionMessages) {
                messageSubject.OnNext($"excluded: {excluded}");
            }

            try {
                var path = System.IO.Path.Combine(farmApp.OutputFolder, outcome.FileName);
                await System.IO.File.WriteAllTextAsync(path, outcome.Payload);
                // The C2 format follows the current culture. For example, 3 included employees
                // totalling 1234.5 with one exclusion reads "SAFF: 3 employees, $1,234.50 — 1
                // excluded. Saved …" under an en-AU culture.
                Message = $"SAFF: {outcome.IncludedCount} employees, {outcome.IncludedTotal:C2} — {outcome.ExclusionMessages.Count} excluded. Saved {outcome.FileName}";
                await Task.Delay(500);
                var psInfo = new System.Diagnostics.ProcessStartInfo(path) { UseShellExecute = true };
                System.Diagnostics.Process.Start(psInfo);
            }
            catch (Exception ex) {
                // A failure to write or launch the file is logged and reported here; the log
                // messages already pushed remain.
                logger.Error(ex);
                Message = "SAFF file could not be written: " + ex.Message;
            }
        }

        /// <summary>
        /// Records the entered fund USI as the selected contractor's default fund
        /// (used when fixing records).
        /// </summary>
        private async void ExecuteSetDefaultFund() {
            // The guards run in order: a selected contractor, a non-blank USI, then an available
            // commander. Each one stops with its own prompt.
            var contractor = getContractor();
            if (contractor is null) {
                Message = "Select a contractor / employer first";
                return;
            }
            if (string.IsNullOrWhiteSpace(NewDefaultFundUsi)) {
                Message = "Enter the fund USI to set as the default";
                return;
            }
            if (commander is null) {
                Message = "Fund editing is not available";
                return;
            }

            // Each post carries a fresh Guid, and the USI is trimmed. The result message is shown
            // either way. On success the input is cleared and the fund is read back from the query
            // rather than taken from the entered text.
            var result = await commander.Post<SetContractorDefaultSuperFundCommand>(
                new SetContractorDefaultSuperFundCommand(Guid.NewGuid(), contractor.Id, NewDefaultFundUsi.Trim()));
            Message = result.Message;
            if (result.Success) {
                NewDefaultFundUsi = null;
                defaultFund = await superQuery.GetDefaultSuperFund(contractor.Id);
                OnPropertyChanged("DefaultFundDisplay");
            }
        }
        private async void ExecuteFixSuper() {
            if (superRecords.Count == 0) {
                return;
            }

            if (defaultFund is null) {
                Message = "No default fund is set for this employer — set it first (Fix applies the default fund).";
                return;
            }

            var primC = await contractorQuery.GetPrimaryCompanyAsync();
            var fixedSupers = new List<EmployeeSuperRecord>();
            foreach (var super in superRecords) {
                if (!super.Validate(defaultFund.SuperFundName, defaultFund.USI).Item1) {
                    super.FixMe(primC, defaultFund.SuperFundName, defaultFund.USI);
                }
                fixedSupers.Add(super);
            }
            // The list and the log are emptied so the records can reappear one by one, each
            // followed by whatever validation messages still remain after the fix.
            superRecords.Clear();
            messageSubject.OnNext("clear");

            // Give the changes some cool
            for (int i = 0; i < fixedSupers.Count; i++) {
                // The delay shrinks as i grows: i=0 gives 505 ms, i=1 gives 255, i=2 gives 105,
                // i=3 gives 55 and i=4 gives 34, so the first rows appear slowly and later rows
                // quickly.
                await Task.Delay(500 / (i * i + 1) + 5);
                superRecords.Add(fixedSupers[i]);
                foreach (var msg in fixedSupers[i].Validate(defaultFund.SuperFundName, defaultFund.USI).Item2) {
                    messageSubject.OnNext($"{fixedSupers[i].EmployeeId}: {msg}");
                }
            }
        }
        /// <summary>
        /// Null until a load succeeds. Once it is set, loadLists returns at once, so the contractor
        /// list is fetched at most once per view model.
        /// </summary>
        Contractor[] allContractors;
        ObservableCollection<Contractor> contractors;
        ObservableCollection<EmployeeSuperRecord> superRecords;

        /// <summary>
        /// If the query throws, allContractors stays null, so the next navigation tries again. The
        /// message stays up for the two-second pause.
        /// </summary>
        private async Task loadLists() {
            if(allContractors != null) {
                return;
            }

            Message = "loading...";
            // first time, load it from the internet
            try {
                allContractors = (await contractorQuery.GetAllAsync()).ToArray();
                // Fills the contractor list for the current period now that the full list is
                // available.
                setPeriod(periodNavigator.FromDate, periodNavigator.ToDate);
            }
            catch {
                Message = "Query failed, check your internet and try again";
                await Task.Delay(2000);
            }
        }

        /// <summary>
        /// Query the super records of the contractor and populate the ListView
        /// </summary>
        private async Task RunQuery(DateTime from, DateTime to, Contractor? contractor) {
            // The list and log are cleared before the null check, so having no selection leaves
            // both empty.
            superRecords.Clear();
            messageSubject.OnNext("clear");

            if (contractor is null) {
                Message = "Please select a contractor / employer";
                return;
            }

            // resolve the default fund recorded for this employer
            defaultFund = await superQuery.GetDefaultSuperFund(contractor.Id);
            OnPropertyChanged("DefaultFundDisplay");

            var result = await superQuery.GetContractorSuperAsync(from, to, contractor.Id);
            if (result.Success) {
                // Records are added sorted by EmployeeId, and each record's validation messages
                // are logged under its id.
                foreach (var super in result.Result.OrderBy(a => { return a.EmployeeId; })) {
                    superRecords.Add(super);

                    foreach (var msg in super.Validate(defaultFund?.SuperFundName, defaultFund?.USI).Item2) {
                        messageSubject.OnNext($"{super.EmployeeId}: {msg}");
                    }
                }
                Message = $"{superRecords.Count} records for {contractor.ContractorName}";
            }
            else {
                Message = "Could not load super records. " + result.Message;
            }
        }

           public override void OnNavigatedTo() {
            base.OnNavigatedTo();
            // Called without awaiting, so navigation completes while the contractor list is still
            // loading.
            loadLists();
        }

            /// <summary>
            /// setPeriod contains no await, so it runs to completion synchronously. getContractor
            /// therefore reads the selection after the list has been refiltered. A contractor that
            /// falls outside the new subset is no longer current, so the query then prompts for a
            /// selection.
            /// </summary>
            private async void onPeriodChanged((DateTime from, DateTime to) period) {
            periodNavigator.IsWorking = true;
            setPeriod(period.from,period.to);
            await RunQuery(period.from, period.to, getContractor());
            periodNavigator.IsWorking = false;
        }

        private async void setPeriod(DateTime from, DateTime to) {
            if (allContractors == null) {
                return;
            }
            var contractor = getContractor();
            // we just want contractors which were around this period
            var contractorsSubset = allContractors.Where(a => { return a.LastActive >= from; }).OrderBy(c => c.ContractorName);

            // Don't set a new one it just messes things up
            ContractorsCV.CurrentChanged -= ContractorsCV_CurrentChanged;

            // Reset 
            contractors.Clear();
            foreach (var contractori in contractorsSubset) {
                contractors.Add(contractori);
            }

            // try to keep on current contractor
            if (contractor != null) {
                ContractorsCV.MoveCurrentTo(contractorsSubset.FirstOrDefault(a => { return a.Id == contractor.Id; }));
            }
            else {
                ContractorsCV.MoveCurrentTo(null);
            }
            ContractorsCV.CurrentChanged += ContractorsCV_CurrentChanged;
        }

        /// <summary>
        /// An item with Id -1 counts as no selection, just as a current item that is not a
        /// Contractor does.
        /// </summary>
        private Contractor? getContractor() {
            if (ContractorsCV.CurrentItem is Contractor contractor) {
                return contractor.Id != -1? contractor : null;
            }

            return null;
        }
    }
}
