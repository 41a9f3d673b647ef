/*
 * Backs the employees page. It loads employee summaries together with last-worked dates, expiring
 * visas, contractors, employment bases, tax types, activities and tag numbers, and shows them as a
 * filtered list view. The selected row drives an edit view model, a photo picker or a settings
 * panel. LoadAsync fills the lists through LoadLists under a one-slot semaphore. The search text,
 * contractor choice and named search presets then narrow what the list shows, and each row
 * selection is debounced and versioned so only the latest one reaches the editor, with ScreenMode
 * telling the view which panel to show. Save, activate, deactivate and report requests raised by
 * the editor come back through subscriptions and are sent through the message stream, with
 * short-lived status text in Message.
 */
using Yummy.App;
using Yummy.Client.Employees;
using Yummy.Client.Work;
using Yummy.Contractors;
using Contractor = Yummy.Contractors.Contractor; // not Talredex.Workplace.Contractor
using IEmployeeQuery = Yummy.Employees.IEmployeeQuery; // not Talredex.Workplace.IEmployeeQuery
using Yummy.Employees;
using Yummy.Central;
using Yummy.Logging;
using Yummy.Payroll;
using Yummy.Types;
using Yummy.Work;
using ZensaRix.App;
using ZensaRix.CommonViews;
using ZensaRix.People.Employees;
using ZensaRix.Shell.Common;
using Talredex.Client;
using Talredex.Workplace;
using Talredex.Worker;

using Prism.Commands;
using Prism.Events;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Data;
using Yummy.Client.UI;


namespace ZensaRix.People
{
    /// <summary>
    /// Owns the subscriptions to the editor's and photo picker's streams and the selection token
    /// source; Dispose releases them, and repeated Dispose calls return early.
    /// </summary>
    public class EmployeesViewModel : NavigationViewModelBase, IPeoplePage, INavigationAware, ISyncAwarePeoplePage, IDisposable
    {

        #region fields
        /// <summary>
        /// Carries commands and events out of this page; saving, activating and deactivating an
        /// employee all go through SendAsync on it.
        /// </summary>
        private readonly IMessageStream mediator;
        private readonly IEmployeeQuery employeeQuery;
        private readonly IEmployeeReportQuery reportQuery;
        private readonly IPayslipQuery payslipQuery;
        private readonly IActivityQuery activityQuery;
        private readonly IContractorQuery contractorQuery;
        /// <summary>
        /// Lets only one LoadAsync run at a time, so a second caller waits until the first has
        /// cleared and refilled the shared collections instead of interleaving with it.
        /// </summary>
        private readonly SemaphoreSlim loadGate = new SemaphoreSlim(1, 1);
        private readonly TagNumberWebQuery tagNumberQuery;

        private readonly IAppConfig localUserConfig;
        private readonly Yummy.Logging.ILoggerFacade logger;
        private readonly FarmAppSettings farmApp;

        /// <summary>
        /// Scratch copy of every employee fetched by ExecuteSearch, from which the preset filters
        /// pick the rows copied into employeeList; LoadLists does not touch it.
        /// </summary>
        private readonly List<EmployeeSummary> allEmployees;
        /// <summary>
        /// Backing store of the Employees view; rows are added in descending EmployeeId order, and
        /// the view's filter hides rows without removing them from here.
        /// </summary>
        private readonly ObservableCollection<EmployeeSummary> employeeList;
        /// <summary>
        /// Filled by LoadLists and read by the search presets to judge recent work and visa expiry;
        /// entries are matched to employees by EmployeeId.
        /// </summary>
        private readonly ObservableCollection<LastWorkedInfo> lastWorkedList;
        private readonly ObservableCollection<WorkerVisaInfo> visaInfoList;
        /// <summary>
        /// Lookup lists handed to the editor on each selection; they stay the same instances and
        /// are cleared and refilled in place on reload.
        /// </summary>
        private readonly ObservableCollection<EmploymentBasis> employmentBasisList = new ObservableCollection<EmploymentBasis>();
        private readonly ObservableCollection<TaxTableType> taxTypesList = new ObservableCollection<TaxTableType>();
        private readonly ObservableCollection<TimesheetActivity> activityList = new ObservableCollection<TimesheetActivity>();
        private readonly ObservableCollection<TagNumber> tagList = new ObservableCollection<TagNumber>();

        private IDisposable[] subscriptions;
        private IDisposable pageSettingsSubscription;
        private bool isDisposed;

        /// <summary>
        /// Summary the selection handler last started on, compared by reference after the debounce
        /// delay to drop a stale selection.
        /// </summary>
        private EmployeeSummary toProcess;
        private string message;
        public EmployeeEditViewModel currentEmployee;
        /// <summary>
        /// Together with employeeSelectionVersion this lets Employees_CurrentChanged cancel the
        /// previous selection's delay and tell, after each await, whether a newer selection has
        /// started.
        /// </summary>
        private CancellationTokenSource employeeSelectionTokenSource;
        private int employeeSelectionVersion;
        /// <summary>
        /// Sentinel shown first in Contractors meaning no contractor filter; FindMatches compares
        /// against this instance by reference, so it must be the very object placed in the list.
        /// </summary>
        private Contractor allContractors = Contractor.CreateEmpty(-1, "All");
        private Contractor contractorToSearch;
        private string searchText;
        private EmployeeScreenMode screenMode;

        #endregion


        /// <summary>
        /// Parameterless constructor that fills the page with sample data: the editor gets one
        /// sample employee with empty lookup lists, and the list shows three copies of the same
        /// summary. No services are assigned here, so the query and mediator fields, the commands
        /// and PowerVM stay null, and the list view gets no filter or selection handler.
        /// </summary>
        public EmployeesViewModel()
        {
            this.currentEmployee = new EmployeeEditViewModel();

            currentEmployee.LoadAsync(makeTestEmployee(),
                                        new List<Contractor>(),
                                        new List<EmploymentBasis>(),
                                        new List<TaxTableType>(),
                                        new List<TimesheetActivity>(),
                                        Array.Empty<TagNumber>());

            this.Message = "Loading...";
            this.Title = "Employees";

            this.employeeList = new ObservableCollection<EmployeeSummary>();

            employeeList.Add(makeTestEmployee());
            employeeList.Add(makeTestEmployee());
            employeeList.Add(makeTestEmployee());

            this.Employees = new ListCollectionView(employeeList);
        }

        /// <summary>
        /// Names the local data area this page belongs to for refreshes; it is fixed to People.
        /// </summary>
        public LocalDataRefreshScope RefreshScope
        {
            get { return LocalDataRefreshScope.People; }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="EmployeesViewModel"/> class.
        /// </summary>
        public EmployeesViewModel(IMessageStream mediator,
                                  Commander commander,
                                  IOrganisationQuery orgQuery,
                                  IEmployeeClient employeeQuery,
                                  IWorkerQuery workerQuery,
                                  IWorkplaceQueryFactory workplaceQueryFactory,
                                  IEmployeeReportQuery reportQuery,
                                  IPayslipQuery payslipQuery,
                                  IActivityQuery activityQuery,
                                  IContractorQuery contractorQuery,
                                  BSBValidationQuery validationQuery,
                                  TagNumberWebQuery tagNumberQuery,
                                  FarmAppSettings farmApp,
                                  Yummy.Logging.ILoggerFacade logger)
        {
            this.mediator = mediator;
            this.employeeQuery = employeeQuery;
            this.reportQuery = reportQuery;
            this.payslipQuery = payslipQuery;
            this.activityQuery = activityQuery;
            this.contractorQuery = contractorQuery;
            this.tagNumberQuery = tagNumberQuery;
            this.localUserConfig = farmApp.LocalConfig;
            this.farmApp = farmApp;
            this.logger = logger;

            this.Title = "Employees";

            // These collections must exist before the list view wraps employeeList and before
            // LoadLists fills them.
            employeeList = new ObservableCollection<EmployeeSummary>();
            allEmployees = new List<EmployeeSummary>();
            lastWorkedList = new ObservableCollection<LastWorkedInfo>();
            visaInfoList = new ObservableCollection<WorkerVisaInfo>();

            this.Contractors = new ObservableCollection<Contractor>();
            this.SearchCommand = new DelegateCommand<string>(ExecuteSearch);
            this.ShowConfigCommand = new DelegateCommand(ExecuteShowConfig);

            this.LoadingVM = new LoadingViewModel();

            this.PowerVM = new PeoplePowerVM(mediator, employeeQuery, reportQuery, farmApp, logger);


            // The view is created once over employeeList; setting Filter makes FindMatches run for
            // every row on each Refresh, and CurrentChanged ties the selection to the editor load.
            this.Employees = new ListCollectionView(employeeList);
            this.Employees.CurrentChanged += Employees_CurrentChanged;
            this.Employees.Filter = FindMatches;

            this.currentEmployee = new EmployeeEditViewModel(
                farmApp,
                commander,
                orgQuery,
                employeeQuery,
                workerQuery,
                workplaceQueryFactory,
                payslipQuery,
                mediator,
                validationQuery);

            // Holds exactly eight subscriptions, seven to the editor's request streams and one to
            // the photo picker's state, all released in Dispose; adding a stream means enlarging
            // this array.
            subscriptions = new IDisposable[8];
            subscriptions[0] = currentEmployee.EmployeeSaved.Subscribe(current_Saved);
            subscriptions[1] = currentEmployee.EmployeeDeactivated.Subscribe(current_Deactivated);
            subscriptions[2] = currentEmployee.EmployeeActivated.Subscribe(current_Activated);
            subscriptions[3] = currentEmployee.PhotoRequested.Subscribe(current_GoPhoto);
            subscriptions[4] = currentEmployee.SecondVisaFormRequested.Subscribe(current_SecondVisaFormRequested);
            subscriptions[5] = currentEmployee.MessageAnnounced.Subscribe(current_MessageAnnounced);
            subscriptions[6] = currentEmployee.GenerateWorkDaysRequested.Subscribe(current_GenerateWorkDays);

            CurrentPhotoVM = new EmployeeImagePickerVM(mediator, employeeQuery);

            subscriptions[7] = CurrentPhotoVM.StateChanged.Subscribe(photo_StateChanged);
        }

        #region properties

        /// <summary>
        /// Setting the status text also raises GotMessage, so bindings on it follow without a
        /// separate notification.
        /// </summary>
        public string Message
        {
            get { return message; }
            set
            {
                message = value;
                OnPropertyChanged(nameof(Message));
                OnPropertyChanged(nameof(GotMessage));
            }
        }

        public EmployeeEditViewModel CurrentEmployee
        {
            get { return currentEmployee; }
        }

        public EmployeeImagePickerVM CurrentPhotoVM { get; private set; }

        public ListCollectionView Employees { get; private set; }
        public ObservableCollection<Contractor> Contractors { get; private set; }

        /// <summary>
        /// Changing the contractor clears the selection and the editor before refreshing, so a row
        /// hidden by the new filter is not left loaded in the editor.
        /// </summary>
        public Contractor ContractorToSearch
        {
            get { return contractorToSearch; }
            set
            {
                contractorToSearch = value;
                OnPropertyChanged("ContractorToSearch");
                Clear();
                Employees.Refresh();
            }
        }

        /// <summary>
        /// Each change clears the selection and re-filters all rows through FindMatches.
        /// </summary>
        public string SearchText
        {
            get { return searchText; }
            set
            {
                searchText = value;
                OnPropertyChanged("SearchText");
                Clear();
                Employees.Refresh();
            }
        }

        public bool GotMessage
        {
            get { return !string.IsNullOrEmpty(Message); }
        }

        public LoadingViewModel LoadingVM { get; set; }

        public SettingsHolderVM PageSettingsVM { get; private set; }
        public PeoplePowerVM PowerVM { get; private set; }

        /// <summary>
        /// Notifies only when the mode actually differs, so setting the same mode again raises
        /// nothing.
        /// </summary>
        public EmployeeScreenMode ScreenMode
        {
            get { return screenMode; }
            set
            {
                if (screenMode != value)
                {
                    screenMode = value;
                    RaisePropertyChanged("ScreenMode");
                }
            }
        }

        #endregion

        #region command handlers

        public DelegateCommand<string> SearchCommand { get; private set; }

        /// <summary>
        /// Refetches every employee and replaces the list with the rows picked by a preset key,
        /// compared in lower case; an unknown key shows everyone. The presets read lastWorkedList
        /// and visaInfoList as last filled by LoadLists, not refetched here. For example
        /// "Active12M" becomes "active12m" and keeps employees who worked after this day a year
        /// ago.
        /// </summary>
        private async void ExecuteSearch(string arg)
        {
            employeeList.Clear();
            allEmployees.Clear();

            allEmployees.AddRange(await employeeQuery.GetAllAsync());

            IEnumerable<EmployeeSummary> query;

            string searchKey = arg.ToLower();
            switch (searchKey)
            {
                case "active":
                    {
                        query = allEmployees.Where(a => a.IsActive);
                    }
                    break;

                case "active3m":
                    {
                        query = queryActiveSince(allEmployees, lastWorkedList, DateTime.Today.AddMonths(-3));
                    }
                    break;

                case "active12m":
                    {
                        query = queryActiveSince(allEmployees, lastWorkedList, DateTime.Today.AddMonths(-12));
                    }
                    break;

                case "expiring":
                    {
                        query = queryVisaExpiring(allEmployees, lastWorkedList, visaInfoList);
                    }
                    break;

                case "deactivate":
                    {
                        query = queryCandidatesForDeactivation(allEmployees, lastWorkedList);
                    }
                    break;
                default:
                    {
                        query = allEmployees;
                    }
                    break;
            }

            // The preset query is evaluated here, over the freshly fetched rows, and ordered by
            // EmployeeId descending as LoadLists does.
            foreach (var item in query.OrderByDescending(a => a.EmployeeId))
            {
                employeeList.Add(item);
            }

            // Clearing the current item first keeps the editor from holding an employee that may
            // not be in the new list; PowerVM then receives the new rows.
            Employees.MoveCurrentTo(null);
            currentEmployee.Clear();
            Employees.Refresh();

            PowerVM.LoadEmployees(employeeList);
        }

        public DelegateCommand ShowConfigCommand { get; private set; }

        /// <summary>
        /// Creates the settings panel on first use only, so its Closed subscription is made once;
        /// later calls just re-enter it and switch to the config mode.
        /// </summary>
        private void ExecuteShowConfig()
        {
            if (PageSettingsVM == null)
            {
                PageSettingsVM = new SettingsHolderVM(new EmployeeCardPrintOptionsVM(true, true, true), localUserConfig);
                pageSettingsSubscription = PageSettingsVM.Closed.Subscribe(config_Closed);
                OnPropertyChanged(nameof(PageSettingsVM));
            }

            PageSettingsVM.OnNavigatedTo();

            ScreenMode = EmployeeScreenMode.ConfigState;
        }

        #region filtered list

        /// <summary>
        /// Keeps employees with any last-worked entry strictly after since; employees without an
        /// entry are excluded. With since three months back, someone who last worked exactly on
        /// that date is dropped, one day later kept.
        /// </summary>
        private static IEnumerable<EmployeeSummary> queryActiveSince(
            IEnumerable<EmployeeSummary> all,
            IEnumerable<LastWorkedInfo> lastWorked,
            DateTime since)
        {
            var recent = lastWorked
               .Where(a => a.LastWorked > since)
               .Select(a => a.EmployeeId);

            return all
            .Where(a => recent.Contains(a.EmployeeId));
        }

        /// <summary>
        /// Keeps active employees whose visa has fewer than 21 days to expiry and who worked
        /// strictly after today minus 14 days. An employee with DaysToExpiry 20 who worked
        /// yesterday is listed; with 21 days, or last work exactly 14 days ago, they are not.
        /// </summary>
        private static IEnumerable<EmployeeSummary> queryVisaExpiring(
            IEnumerable<EmployeeSummary> all,
            IEnumerable<LastWorkedInfo> lastWorked,
            IEnumerable<WorkerVisaInfo> visas)
        {
            var since = DateTime.Today.AddDays(-14);
            var recent = lastWorked
                        .Where(a => a.LastWorked > since)
                        .Select(a => a.EmployeeId);

            var expiring = visas
               .Where(a => a.DaysToExpiry < 21)
               .Select(a => a.EmployeeId);

            return all
            .Where(a => a.IsActive && expiring.Contains(a.EmployeeId) && recent.Contains(a.EmployeeId));
        }

        /// <summary>
        /// Suggests active employees with no work recorded after today minus 10 days, including
        /// those with no last-worked entry at all. Someone who last worked 11 days ago appears;
        /// someone who worked 9 days ago does not.
        /// </summary>
        private static IEnumerable<EmployeeSummary> queryCandidatesForDeactivation(
            IEnumerable<EmployeeSummary> all,
            IEnumerable<LastWorkedInfo> lastWorked)
        {
            var since = DateTime.Today.AddDays(-10);

            var recent = lastWorked
                        .Where(a => a.LastWorked > since)
                        .Select(a => a.EmployeeId);

            return all.Where(a => a.IsActive && !recent.Contains(a.EmployeeId));
        }

        #endregion

        /// <summary>
        /// Clears the selection before reloading so the editor is not bound to a row about to be
        /// removed, then hands the refreshed rows and activities to PowerVM and re-announces
        /// CurrentEmployee. The gate is released in finally, so a load that throws does not block
        /// later ones.
        /// </summary>
        public async Task LoadAsync()
        {
            await loadGate.WaitAsync();

            try
            {
                Employees.MoveCurrentTo(null);
                await LoadLists();
                
                PowerVM.LoadEmployees(employeeList);
                PowerVM.Load(activityList);
                raise();
            }
            finally
            {
                loadGate.Release();
            }
        }

        /// <summary>
        /// With the default reload true it always refetches; passing false loads only when the list
        /// is empty. All fetches start together and are awaited before any collection is refilled.
        /// A failed work or visa result only shows a message and leaves that list empty while
        /// employees are still listed. If contractors or employment bases fail, the method returns
        /// after its message, before tax types, activities and tags are filled.
        /// </summary>
        private async Task LoadLists(bool reload = true)
        {
            if (reload || employeeList.Count == 0)
            {
                // These five collections are emptied up front, so a failed fetch below leaves its
                // list empty rather than holding data from the previous load.
                Message = "Loading employees...";
                employeeList.Clear();
                lastWorkedList.Clear();
                visaInfoList.Clear();
                tagList.Clear();
                activityList.Clear();

                var empTask = employeeQuery.GetAllAsync();
                var contTask = LoadContractors();
                var classTask = LoadEmploymentClassifications();
                var workedTask = employeeQuery.GetLastWorkedInfoAllAsync();
                var visaTask = employeeQuery.GetExpiringVisasAsync();
                var taxTask = employeeQuery.GetTaxTypesAsync();
                var actTask = activityQuery.GetAllAsync();
                var tagTask = tagNumberQuery.PullAllAsync();

                // tagTask is awaited on its own further down, after the other lists are in place.
                await Task.WhenAll(empTask, contTask, classTask, workedTask, taxTask, actTask, visaTask);

                var employees = await empTask;
                var workResult = await workedTask;
                var visaResult = await visaTask;
                var taxResult = await taxTask;

                if (!workResult.Success)
                {
                    ShowMessageAsync("Failed to load employee work activity", 5000);
                }
                else
                {
                    foreach (var item in workResult.Result)
                    {
                        lastWorkedList.Add(item);
                    }
                }

                if (!visaResult.Success)
                {
                    ShowMessageAsync("Failed to load visa info. " + visaResult.Message, 5000);
                }
                else
                {
                    foreach (var item in visaResult.Result)
                    {
                        visaInfoList.Add(item);
                    }
                }

                foreach (var item in employees.OrderByDescending(a => a.EmployeeId))
                {
                    employeeList.Add(item);
                }

                // The loading text is cleared once employees are listed, before the remaining
                // lookups are checked.
                Message = null;

                if (!await contTask || !await classTask)
                {
                    await ShowMessageAsync("Could not load contractors", 5000);
                    return;
                }

                // Tax types are replaced only on a successful result with a value; otherwise the
                // previous list is kept.
                if (taxResult.SuccessWithValue)
                {
                    taxTypesList.Clear();
                    foreach (var item in taxResult.Result)
                    {
                        taxTypesList.Add(item);
                    }
                }
                else
                {
                    await ShowMessageAsync("Could not load tax types", 5000);
                }

                foreach (var item in await actTask)
                {
                    activityList.Add(item);
                }

                // Tags are added only when the pull returned a result.
                var tagResult = await tagTask;
                if (tagResult != null && tagResult.Result != null)
                {
                    foreach (var item in tagResult.Result)
                    {
                        tagList.Add(item);
                    }
                }
            }
        }

        // Tolerate a failure, reporting it to the caller rather than throwing.
        private async Task<bool> LoadContractors()
        {
            try
            {
                // Rebuilds Contractors sorted by ContactName, with the "All" sentinel always
                // first.
                var contractors = (await contractorQuery.GetAllAsync()).OrderBy(a => a.ContactName);
                Contractors.Clear();
                Contractors.Add(allContractors);
                foreach (var item in contractors)
                {
                    Contractors.Add(item);
                }

                // Resets the filter to all through the setter, which also clears the selection and
                // refreshes the list.
                ContractorToSearch = allContractors;
                return true;
            }
            catch
            {
                return false;
            }
        }

        // Tolerate a failure, reporting it to the caller rather than throwing.
        private async Task<bool> LoadEmploymentClassifications()
        {
            try
            {
                // The list is replaced only after the fetch returns, so an exception leaves the
                // previous bases in place.
                var list = await employeeQuery.GetEmploymentBasesAsync();
                employmentBasisList.Clear();
                foreach (var item in list)
                {
                    employmentBasisList.Add(item);
                }

                return true;
            }
            catch
            {
                return false;
            }
        }


        #endregion

        #region list event handlers

        /// <summary>
        /// Deselects the row and empties the editor; the selection handler then sees no current
        /// item and switches to the list-only mode.
        /// </summary>
        public void Clear()
        {
            Employees.MoveCurrentTo(null);
            currentEmployee.Clear();
            raise();
        }

        /// <summary>
        /// Re-announces CurrentEmployee so bindings re-read the editor after its contents change.
        /// </summary>
        private void raise()
        {
            OnPropertyChanged(nameof(CurrentEmployee));
        }

        /// <summary>
        /// Saves the edited employee and updates its summary.
        /// </summary>
        /// <param name="employeeObject">The employee to save.</param>
        private async void current_Saved(OrgEmployeeDto employeeObject)
        {
            // A fresh Guid identifies each command. On success a summary-changed operation is sent
            // after the update, and the matching row in the list is then updated from the same
            // command.
            var cmd = new UpdateEmployeeDtoCommand(Guid.NewGuid(), employeeObject);
            Message = "Saving...";
            var reply = await mediator.SendAsync(cmd);

            if (reply.Success)
            {
                var summary = employeeObject.ToSummary();
                var sumCmd = new NotifySummaryChangedOperation(Guid.NewGuid(), summary);
                await mediator.SendAsync(sumCmd);
                // Skipped if the saved employee is not in the current list, because FirstOrDefault
                // then returns null.
                employeeList.Where(a => a.EmployeeId == employeeObject.EmployeeId).FirstOrDefault()?.Apply(cmd);

                // After a successful save the saving text stays for three seconds, then is
                // cleared.
                await Task.Delay(3000);
                Message = null;
            }
            else
            {
                // A blank reply message falls back to a generic retry text.
                await ShowMessageAsync(string.IsNullOrWhiteSpace(reply.Message) ? "Request failed, try again" : reply.Message, 5000);
            }
        }

        /// <summary>
        /// Sends a deactivate command for the given id; on success the accepted result is applied
        /// to whichever row is current at that moment, and nothing is applied if none is.
        /// </summary>
        private async void current_Deactivated(int employeeId)
        {
            var cmd = new DeactivateEmployeeCommand(Guid.NewGuid(), employeeId, "Deactivate command");
            Message = "Deactivating...";

            var reply = await mediator.SendAsync(cmd);

            if (reply.Success)
            {
                var item = Employees.CurrentItem as EmployeeSummary;

                if (item != null)
                {
                    item.Apply(cmd.Accept());
                }

                await ShowMessageAsync("Deactivated", 5000);
            }
            else
            {
                await ShowMessageAsync("Deactivation failed, check your connection", 5000);
            }
        }

        /// <summary>
        /// The row is marked active and "Activated" is shown only when the send succeeds.
        /// </summary>
        private async void current_Activated(int employeeId)
        {
            var msg = new EmployeeActivatedEvent(Guid.NewGuid(), employeeId);
            Message = "Activating...";
            var reply = await mediator.SendAsync(msg);

            if (!reply.Success)
            {
                await ShowMessageAsync("Activation failed, check your connection", 5000);
                return;
            }

            // The same event that was sent is applied to the current row's summary.
            var item = Employees.CurrentItem as EmployeeSummary;

            if (item != null)
            {
                item.Apply(msg);
            }

            await ShowMessageAsync("Activated", 5000);
        }

        private void current_MessageAnnounced((string message, bool isCorrect) msg)
        {
            // Messages flagged correct vanish after 300 ms and others stay 5 seconds; the returned
            // task is not awaited, so the handler returns at once.
            ShowMessageAsync(msg.message, msg.isCorrect ? 300 : 5000);
        }

        /// <summary>
        /// Creates the reporter, then fetches the employee and its second-visa work summary in
        /// parallel; a null for either one shows an error. With SaveEmpty set nothing is produced,
        /// with NoPlan a blank template is saved, and otherwise a filled form is written using the
        /// full contractor list and then opened.
        /// </summary>
        private async void current_SecondVisaFormRequested((int employeeId, bool NoPlan, bool SaveEmpty) request)
        {
            EmployeesReporter reporter = await EmployeesReporter.Create(farmApp.OutputFolder, logger);

            var employeeTask = employeeQuery.GetEmployeeDto(request.employeeId);
            var summaryTask = employeeQuery.GetSecondVisaWorkSummary(request.employeeId);

            await Task.WhenAll(employeeTask, summaryTask);

            var emOpt = await employeeTask;
            var workSummary = await summaryTask;

            if (emOpt == null)
            {
                await ShowMessageAsync("Employee info could not be returned from the server", 5000);
            }
            else if (workSummary == null)
            {
                await ShowMessageAsync("Employee work summary could not be returned from the server", 5000);
            }
            else
            {


                if (!request.SaveEmpty)
                {
                    if (request.NoPlan)
                    {
                        string excelPath = await reporter.GenerateBlankSecondVisaForm();
                        ShowMessageAsync("Template was successfully saved to " + excelPath, 5000);
                    }
                    else
                    {
                        string path = await reporter.GenerateSecondVisaForm(
                                                                emOpt,
                                                               Contractors.ToList(),
                                                                workSummary);

                        ShowMessageAsync("Report was successfully saved to " + path, 5000);

                        try
                        {
                            // Prepare the process to run
                            ProcessStartInfo start = new ProcessStartInfo(path);
                            // UseShellExecute lets the operating system open the file with its
                            // associated application; if opening fails, the error text is shown as
                            // a message instead of being thrown.
                            start.UseShellExecute = true;

                            Process.Start(start);
                        }
                        catch (Exception ex)
                        {
                            ShowMessageAsync(ex.Message, 5000);
                        }
                    }

                }

            }
        }

        /// <summary>
        /// Fetches the employee's work days and writes them raw through the reporter, then opens
        /// the file the same way as the visa form; a failed or null result shows an error instead.
        /// </summary>
        private async void current_GenerateWorkDays(int employeeId)
        {
            EmployeesReporter reporter = await EmployeesReporter.Create(farmApp.OutputFolder, logger);

            var result = await employeeQuery.GetWorkDaysAsync(employeeId);

            if (result.FailedOrNull)
            {
                await ShowMessageAsync("Employee info could not be returned from the server", 5000);
            }
            else
            {
                var workDays = result.Result;

                var path = await reporter.WorkDaysRaw(workDays);

                ShowMessageAsync("Report was successfully saved to " + path, 5000);

                try
                {
                    // Prepare the process to run
                    ProcessStartInfo start = new ProcessStartInfo(path);
                    start.UseShellExecute = true;

                    Process.Start(start);
                }
                catch (Exception ex)
                {
                    ShowMessageAsync(ex.Message, 5000);
                }
            }
        }

        #endregion

        #region helper methods

        /// <summary>
        /// Row filter the view runs on each Refresh. A contractor other than the sentinel keeps
        /// only rows whose ContractorId or RecruiterId equals its Id. Empty search text then
        /// accepts the row. Text containing any letter is matched against names, and text without
        /// letters is matched as a substring of the EmployeeId.
        /// </summary>
        private bool FindMatches(object summary)
        {
            var sum = summary as EmployeeSummary;

            if (sum == null)
                return false;

            if (ContractorToSearch != null && ContractorToSearch != allContractors)
            {
                if (sum.ContractorId != ContractorToSearch.Id && sum.RecruiterId != ContractorToSearch.Id)
                {
                    return false;
                }
            }

            if (string.IsNullOrEmpty(SearchText))
            {
                return true;
            }

            if (SearchText.Any(a => char.IsLetter(a)))
            {
                // Words are split on single spaces with the empty pieces dropped, so "  smith "
                // gives one word.
                string[] split = SearchText.Split(' ');
                split = split.Where(a => !string.IsNullOrEmpty(a)).ToArray();

                // One word: case-insensitive prefix match on first name, last name or known-as, so
                // "sm" matches "Smith" but "mi" does not.
                if (split.Length == 1)
                {
                    foreach (var word in split)
                    {
                        if (sum.FirstName != null && sum.FirstName.ToLower().StartsWith(word.ToLower(), StringComparison.Ordinal))
                        {
                            return true;
                        }
                        if (sum.LastName != null && sum.LastName.ToLower().StartsWith(word.ToLower(), StringComparison.Ordinal))
                        {
                            return true;
                        }
                        if (sum.KnownAs != null && sum.KnownAs.ToLower().StartsWith(word.ToLower(), StringComparison.Ordinal))
                        {
                            return true;
                        }
                    }
                }
                else
                {
                    // Several words: each word adds one for every field that contains it, and the
                    // row passes when the total reaches the word count. For "ann lee" with first
                    // name "Joanne" and last name "Leeds", each word hits once, 2 >= 2, so the row
                    // shows; a word found in two fields adds two.
                    int matches = 0;

                    foreach (var word in split)
                    {
                        if (sum.FirstName != null && sum.FirstName.ToLower().Contains(word.ToLower()))
                        {
                            matches++;
                        }

                        if (sum.LastName != null && sum.LastName.ToLower().Contains(word.ToLower()))
                        {
                            matches++;
                        }
                        if (sum.KnownAs != null && sum.KnownAs.ToLower().Contains(word.ToLower()))
                        {
                            matches++;
                        }
                    }

                    if (matches >= split.Length)
                    {
                        return true;
                    }

                    return false;
                }

                return false;
            }
            else if (sum.EmployeeId.ToString().Contains(SearchText))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Shows a message for msdelay milliseconds, then clears it only if no other message
        /// replaced it meanwhile. If "Saved" is shown and "Deleted" arrives two seconds later, the
        /// first call finds Message changed and leaves "Deleted" to its own timer.
        /// </summary>
        private async System.Threading.Tasks.Task ShowMessageAsync(string message, int msdelay = 5000)
        {
            Message = message;
            await System.Threading.Tasks.Task.Delay(msdelay);

            if (message == Message)
            {
                Message = null;
            }
        }
        #endregion

        public override void OnNavigatedFrom()
        {
            base.OnNavigatedFrom();
        }

        /// <summary>
        /// Debounces the selection by 200 ms: each call bumps the version and cancels the previous
        /// token, so quick moves through the list cancel earlier delays. After the delay and after
        /// each load it checks the token, the version and that the row is still current, and
        /// returns quietly if any changed, so a slow load for an earlier row never switches the
        /// panel. In photo mode the row loads into the picker; otherwise the editor loads it while
        /// the loading mode shows.
        /// </summary>
        private async void Employees_CurrentChanged(object sender, EventArgs e)
        {
            int selectionVersion = ++employeeSelectionVersion;

            employeeSelectionTokenSource?.Cancel();
            // The old source is disposed after cancelling; an earlier call already holds its token
            // and sees the cancellation through Task.Delay.
            employeeSelectionTokenSource?.Dispose();
            employeeSelectionTokenSource = new CancellationTokenSource();
            CancellationToken token = employeeSelectionTokenSource.Token;

            var item = Employees.CurrentItem;

            var employee = item as EmployeeSummary;
            if (employee != null)
            {
                toProcess = employee;
                try
                {
                    await Task.Delay(200, token);
                }
                catch (TaskCanceledException)
                {
                    return;
                }

                if (token.IsCancellationRequested ||
                    selectionVersion != employeeSelectionVersion ||
                    !ReferenceEquals(toProcess, employee) ||
                    !ReferenceEquals(Employees.CurrentItem, employee))
                {
                    return;
                }

                if (screenMode == EmployeeScreenMode.PhotoState)
                {
                    await CurrentPhotoVM.LoadAsync(employee);
                    if (token.IsCancellationRequested ||
                        selectionVersion != employeeSelectionVersion ||
                        !ReferenceEquals(Employees.CurrentItem, employee))
                    {
                        return;
                    }

                    ScreenMode = EmployeeScreenMode.PhotoState;
                }
                else
                {
                    ScreenMode = EmployeeScreenMode.LoadingState;
                    var bResult = await currentEmployee.LoadAsync(
                                                    employee,
                                                    Contractors.Where(a => a != allContractors),
                                                    employmentBasisList, taxTypesList, activityList, tagList);

                    if (token.IsCancellationRequested ||
                        selectionVersion != employeeSelectionVersion ||
                        !ReferenceEquals(Employees.CurrentItem, employee))
                    {
                        return;
                    }

                    ScreenMode = EmployeeScreenMode.DetailState;
                }
            }
            else
            {
                // With no current row the editor is emptied and the page returns to the list-only
                // mode.
                if (CurrentEmployee != null)
                {
                    currentEmployee.Clear();
                }

                ScreenMode = EmployeeScreenMode.TopState;
            }

            // Reached on the no-row path too; the stale-selection returns above skip it.
            OnPropertyChanged(nameof(CurrentEmployee));
        }

        /// <summary>
        /// Switches to the photo picker for the row that is current; with no current row only the
        /// loading text is set and cleared.
        /// </summary>
        private async void current_GoPhoto(int employeeId)
        {
            Message = "Loading employee pics...";

            var item = Employees.CurrentItem as EmployeeSummary;

            if (item != null)
            {
                ScreenMode = EmployeeScreenMode.LoadingState;
                CurrentPhotoVM.OnNavigatedTo();
                await CurrentPhotoVM.LoadAsync(item);
                ScreenMode = EmployeeScreenMode.PhotoState;
            }

            Message = null;
        }


        /// <summary>
        /// Reacts only when the picker returns to its main state. With a row selected it sets the
        /// loading mode and re-runs the selection handler, which, since the mode is no longer
        /// PhotoState, reloads the editor and ends in DetailState; with no row it returns to the
        /// list.
        /// </summary>
        private async void photo_StateChanged(ScreenStates photoState)
        {
            if (photoState != ScreenStates.Main)
            {
                return;
            }

            var item = Employees.CurrentItem as EmployeeSummary;

            if (item != null)
            {
                ScreenMode = EmployeeScreenMode.LoadingState;
                CurrentPhotoVM.OnNavigatedFrom();
                Employees_CurrentChanged(this, EventArgs.Empty);
            }
            else
            {
                ScreenMode = EmployeeScreenMode.TopState;
            }
        }

        /// <summary>
        /// Leaves the settings panel and goes back to details if a row is selected, otherwise to
        /// the list.
        /// </summary>
        private void config_Closed(bool ok)
        {
            PageSettingsVM.OnNavigatedFrom();
            ScreenMode = Employees.CurrentItem == null ? EmployeeScreenMode.TopState : EmployeeScreenMode.DetailState;
        }

        #region test


        /// <summary>
        /// Fixed sample summary used only by the parameterless constructor.
        /// </summary>
        private EmployeeSummary makeTestEmployee()
        {
            return new EmployeeSummary(
                1,
                "Singha",
                "Chang",
                "Beer",
                true,
                2,
                3,
                9999999);
        }

        #endregion

        /// <summary>
        /// Panel states the view switches on; LoadingState is set while a selection or photo load
        /// is in progress.
        /// </summary>
        public enum EmployeeScreenMode
        {
            TopState, //only list is visible
            DetailState,
            PhotoState,
            ConfigState,
            LoadingState
        }

        /// <summary>
        /// Repeated calls return at once. Cancels any pending selection load, unhooks the view's
        /// selection handler and filter so the view no longer calls back, disposes every
        /// subscription, then the child view models and the load gate.
        /// </summary>
        public void Dispose()
        {
            if (isDisposed)
            {
                return;
            }

            isDisposed = true;
            employeeSelectionTokenSource?.Cancel();
            employeeSelectionTokenSource?.Dispose();

            if (Employees != null)
            {
                Employees.CurrentChanged -= Employees_CurrentChanged;
                Employees.Filter = null;
            }

            if (subscriptions != null)
            {
                foreach (var subscription in subscriptions)
                {
                    subscription?.Dispose();
                }
            }

            pageSettingsSubscription?.Dispose();
            (PageSettingsVM as IDisposable)?.Dispose();
            CurrentEmployee?.Dispose();
            (PowerVM as IDisposable)?.Dispose();
            loadGate.Dispose();
            CurrentPhotoVM?.Dispose();
        }
    }
}
