/*
 * Drives a timesheet screen. Reference data (employees, contractors, activities, locations) is
 * loaded once, then timesheet records for the chosen period and filters are turned into record
 * view models shown through WorkSheet. Changes to the period, to the filter lists, to the location
 * selection, to the employee id text or to the hourly flag all funnel into filterChanged and then
 * runQuery. runQuery, runQueryDeleted, midnightQuery and midnightMatch share periodVM.IsWorking as
 * a busy flag, tested and set under lockObj, so only one of them runs at a time. Edits, deletes,
 * restores and lunch or midnight operations send commands through messageStream, and no query runs
 * until OnNavigatedTo sets hasBegun.
 */
using Microsoft.Extensions.DependencyInjection;
using Prism.Commands;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reactive.Linq;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using System.Windows.Data;
using ZensaRix.CommonViews;
using ZensaRix.Shell.Common;
using Yummy.Client.UI;
using Yummy.App;
using Yummy.Contractors;
using Yummy.Employees;
using Yummy.List;
using Yummy.Logging;
using Yummy.Types;
using Yummy.Work;

namespace ZensaRix.Work.Timesheet;

public class TimesheetViewModel : NavigationViewModelBase, IDisposable
{
    private readonly IMessageStream messageStream;
    private readonly IWorkQuery workQuery;
    private readonly ILocationQuery locationQuery;
    private readonly IEmployeeQuery employeeQuery;
    private readonly IContractorQuery contractorQuery;
    private readonly ILoggerFacade? logger;

    /// <summary>
    /// Active (non-archived) activities, shared by FilteringActivityList and EditingActivityList;
    /// loadLists may insert a blank entry at index 0.
    /// </summary>
    private ObservableCollection<TimesheetActivity> activities;
    /// <summary>
    /// Every activity including archived ones, so records that point at archived activities can
    /// still be mapped and the batch function sees the full list.
    /// </summary>
    private ObservableCollection<TimesheetActivity> allActivities;
    /// <summary>
    /// Rebuilt after each runQuery from the station names in the returned records, with "" first to
    /// mean no station filter.
    /// </summary>
    private ObservableCollection<string> stations;
    private ObservableCollection<Location> locations;
    /// <summary>
    /// Stays null until loadLists succeeds; while it is null or empty, loadLists retries the
    /// reference load, and typed employee ids are validated against it.
    /// </summary>
    private EmployeeSummary[] employees;
    /// <summary>
    /// Entry 0 is a placeholder with id -1, which readContractorFilter treats as no contractor
    /// filter.
    /// </summary>
    private ObservableCollection<Contractor> contractors;

    private readonly FarmAppSettings appSettings;
    private PeriodViewModel periodVM;

    // Function mode
    private FunctionBatchViewModel functionBatchVM;
    private FunctionLunchViewModel functionLunchVM;
    private FunctionMidnightViewModel functionMidnightVM;
    private readonly IAppConfig localUserConfig;

    /// <summary>
    /// Set once on first navigation; runQuery returns early until then, so filter events raised
    /// while the view is being built do not query.
    /// </summary>
    private bool hasBegun;
    private bool isDisposed;
    private string? message;

    /// <summary>
    /// Backing list for WorkSheet; edit, save, cancel and delete remove a row and insert it again
    /// at the same index so the view redraws that row.
    /// </summary>
    private ObservableCollection<TimesheetRecordVM> workSheet;
    private DateTime startTime;
    private DateTime endTime;

    /// <summary>
    /// Every observable subscription made in the constructor, disposed together in Dispose.
    /// </summary>
    private readonly List<IDisposable> subscriptions = [];
    /// <summary>
    /// Guards the test-and-set of periodVM.IsWorking so two query paths cannot both start.
    /// </summary>
    private object lockObj = new object();

    /// <summary>
    /// Static, so it is shared by all instances and filled at most once per process: loadLists
    /// copies the active activities into it before inserting the blank entry.
    /// </summary>
    public static ObservableCollection<TimesheetActivity>? StaticActivitiesActive { get; private set; } = null;

    /// <summary>
    /// Sets only the export command, the period and two of the function view models; services,
    /// collections and list views stay unset, which is why Dispose null-checks the views.
    /// </summary>
    public TimesheetViewModel()
    {
        ExportCommand = new DelegateCommand(ExecuteExport, CanExecuteExport);
        periodVM = new PeriodViewModel();
        functionBatchVM = new FunctionBatchViewModel();
        functionLunchVM = new FunctionLunchViewModel();
    }

    /// <summary>
    /// Wires the collection views to their backing lists, routes every filter-selection change to
    /// filterChanged, and stores each observable subscription for Dispose.
    /// </summary>
    public TimesheetViewModel(
        IMessageStream messageStream,
        IWorkQuery workQuery,
        IEmployeeQuery employeeQuery,
        IContractorQuery contractorQuery,
        FarmAppSettings appSettings,
        IAppConfig localUserConfig,
        ILocationQuery locationQuery,
        ILoggerFacade? logger
        )
    {
        this.messageStream = messageStream;
        this.workQuery = workQuery;
        this.contractorQuery = contractorQuery;
        this.employeeQuery = employeeQuery;
        this.appSettings = appSettings;
        this.localUserConfig = localUserConfig;
        this.locationQuery = locationQuery;
        this.logger = logger;

        ExportCommand = new DelegateCommand(ExecuteExport, CanExecuteExport);

        periodVM = new PeriodViewModel();
        // Month periods are offered only when the organisation code equals this literal.
        if (appSettings.Org.Code == "berried")
        {
            periodVM.ShowMonth = true;
        }
        // Each period change stores the new range in onPeriodChanged and re-runs the query.
        subscriptions.Add(
            periodVM.PeriodChanged
            .Subscribe(onPeriodChanged)
        );

        workSheet = [];
        WorkSheet = new ListCollectionView(workSheet);

        activities = [];
        allActivities = [];
        locations = [];
        stations = [];

        // The filtering and editing activity views wrap the same collection but keep separate
        // current items, so picking an activity while editing does not change the filter.
        FilteringActivityList = new ListCollectionView(activities);
        FilteringActivityList.CurrentChanged += FilterList_CurrentChanged;
        contractors = [];
        ContractorList = new ListCollectionView(contractors);
        ContractorList.CurrentChanged += FilterList_CurrentChanged;
        LocationVM = new FancyLocationVM(appSettings.Org);
        // The location selector raises an observable rather than an event, so it is adapted to the
        // same handler, with LocationVM passed as the sender.
        subscriptions.Add(
            LocationVM.CurrentChanged
            .Subscribe(a =>
            {
                FilterList_CurrentChanged(LocationVM, EventArgs.Empty);
            })
            );

        StationList = new ListCollectionView(stations);
        StationList.CurrentChanged += FilterList_CurrentChanged;

        EditingActivityList = new ListCollectionView(activities);
        EditingActivityList.CurrentChanged += EditingActivityList_CurrentChanged;
        EditingLocationList = new ListCollectionView(locations);

        EditRecordCommand = new DelegateCommand<TimesheetRecordVM>(ExecuteEdit);
        SaveRecordCommand = new DelegateCommand<TimesheetRecordVM>(ExecuteSave);
        CancelEditRecordCommand = new DelegateCommand<TimesheetRecordVM>(ExecuteCancelEdit);
        DeleteRecordCommand = new DelegateCommand<TimesheetRecordVM>(ExecuteDelete);
        RestoreRecordCommand = new DelegateCommand<TimesheetRecordVM>(ExecuteRestore, CanRestore);

        ShowDeletedCommand = new DelegateCommand(ExecuteShowDeleted);

        ApplyLunchCommand = new DelegateCommand(ExecuteApplyLunch);
        FunctionBatchCommand = new DelegateCommand(ExecuteFunctionBatch);
        FunctionLunchCommand = new DelegateCommand(ExecuteFunctionLunch);
        FunctionMidnightCommand = new DelegateCommand(ExecuteFunctionMidnight);
        FunctionCloseCommand = new DelegateCommand(ExecuteFunctionClose);

        // The batch view model gets its data later, in ExecuteFunctionBatch, from the reference
        // lists loaded by then.
        functionBatchVM = new FunctionBatchViewModel(messageStream, this.appSettings);
        functionLunchVM = new FunctionLunchViewModel(messageStream, this.appSettings, this.localUserConfig);
        // A successful save of the lunch settings closes the function panel through
        // lunchSettingsSaved.
        subscriptions.Add(
            functionLunchVM.Saved.Subscribe(lunchSettingsSaved)
            );
        // The midnight panel emits a maximum-hours value on RunQuery and RunMatch, handled by
        // midnightQuery and midnightMatch.
        functionMidnightVM = new FunctionMidnightViewModel(messageStream, this.appSettings, this.localUserConfig);
        subscriptions.Add(
            functionMidnightVM.RunQuery.Subscribe(midnightQuery)
            );
        subscriptions.Add(
            functionMidnightVM.RunMatch.Subscribe(midnightMatch)
            );
    }

    void EditingActivityList_CurrentChanged(object? sender, EventArgs e)
    {
        if (EditingActivityList.CurrentItem is TimesheetActivity) { }
    }

    /// <summary>
    /// async void because event handlers cannot return a Task; sender and args are ignored and
    /// every change re-runs the full query.
    /// </summary>
    async void FilterList_CurrentChanged(object? sender, EventArgs e)
    {
        await filterChanged();
    }

    public string? Message
    {
        get
        {
            return message;
        }
        set
        {
            // Both Message and HasMessage are announced because HasMessage is computed from the
            // same field.
            message = value;
            OnPropertyChanged(nameof(Message));
            OnPropertyChanged(nameof(HasMessage));
        }
    }
    public bool HasMessage => !string.IsNullOrEmpty(message);

    public double? TotalHours { get; private set; }

    /// <summary>
    /// Mirrors periodVM.IsWorking; raise() re-announces it each time a query path flips the flag.
    /// </summary>
    public bool IsWorking => periodVM.IsWorking;

    public PeriodViewModel PeriodVM => periodVM;

    public ListCollectionView WorkSheet { get; private set; }

    private string? employeeIdText;
    public string? EmployeeIdText
    {
        get => employeeIdText;
        // processEmployeeInput stores a normalised value and raises the change, and the query
        // re-runs only when the stored id actually changed.
        set
        {
            bool doFilter = processEmployeeInput(value);
            if (doFilter)
            {
                _ = filterChanged();
            }
        }
    }

    public ListCollectionView FilteringActivityList { get; private set; }
    public ListCollectionView ContractorList { get; private set; }
    public ListCollectionView StationList { get; private set; }
    public FancyLocationVM LocationVM { get; private set; }

    public bool FilterHourlyOnly
    {
        get => filterHourlyOnly;
        // Every assignment re-runs the query, even when the value is unchanged.
        set
        {
            filterHourlyOnly = value;
            _ = filterChanged();
        }
    }

    public ListCollectionView EditingActivityList { get; private set; }
    public ListCollectionView EditingLocationList { get; private set; }

    /// <summary>
    /// The function panel currently shown, one of the three function view models; null means the
    /// normal timesheet view.
    /// </summary>
    public object? FunctionVM { get; private set; }

    public bool IsFunctionMode => FunctionVM != null;

    bool isApplyingLunch;
    public bool IsApplyingLunch
    {
        get => isApplyingLunch;
        set
        {
            isApplyingLunch = value;
            OnPropertyChanged("IsApplyingLunch");
        }
    }

    string lunchMessage;
    public string LunchMessage
    {
        get => lunchMessage;
        set { lunchMessage = value; OnPropertyChanged("LunchMessage"); }
    }


    public DelegateCommand<TimesheetRecordVM>? SaveRecordCommand { get; private set; }
    public DelegateCommand<TimesheetRecordVM>? EditRecordCommand { get; private set; }
    public DelegateCommand<TimesheetRecordVM>? CancelEditRecordCommand { get; private set; }
    public DelegateCommand<TimesheetRecordVM>? DeleteRecordCommand { get; private set; }
    public DelegateCommand<TimesheetRecordVM>? RestoreRecordCommand { get; private set; }
    public DelegateCommand? CancelLoadCommand { get; private set; }
    public DelegateCommand? ExportCommand { get; private set; }
    public DelegateCommand<string>? SetPeriodCommand { get; private set; }
    public DelegateCommand? ShowDeletedCommand { get; private set; }
    public DelegateCommand? ApplyLunchCommand { get; private set; }
    public DelegateCommand? FunctionLunchCommand { get; private set; }
    public DelegateCommand? FunctionBatchCommand { get; private set; }
    public DelegateCommand? FunctionMidnightCommand { get; private set; }
    public DelegateCommand? FunctionCloseCommand { get; private set; }

    /// <summary>
    /// Exports the rows currently in workSheet, so client-side filters apply, to a file named
    /// "&lt;org code&gt;_Timesheet_&lt;start date as yyyy-MM-dd&gt;.xlsx" in the configured output
    /// folder.
    /// </summary>
    async void ExecuteExport()
    {
        string fileName =
            string.Format(
                "{0}_Timesheet_{1}.xlsx",
                appSettings.Org.Code, startTime.ToString("yyyy-MM-dd")
                );
        string folder = appSettings.OutputFolder;
        string? file = null;
        try
        {
            // An exception from the export leaves file null, so nothing is opened.
            file =
                await ReportTimesheet.ExportTimesheet(workSheet, fileName, folder);
        }
        catch (Exception)
        {
        }
        if (file != null)
        {
            if (File.Exists(file))
            {
                // UseShellExecute hands the workbook to whichever application the system
                // associates with the file type.
                Process.Start(
                    new ProcessStartInfo(file) { UseShellExecute = true }
                    );
            }
        }
    }
    /// <summary>
    /// Export is disabled while a query is running; raise() re-evaluates this when the busy flag
    /// changes.
    /// </summary>
    bool CanExecuteExport() => !IsWorking;

    /// <summary>
    /// Only one row may be in edit mode at a time; a request to edit while any row is editing is
    /// ignored.
    /// </summary>
    private void ExecuteEdit(TimesheetRecordVM record)
    {
        if (workSheet.Any(w => w.IsEditing == true))
        {
            return;
        }
        record.IsEditing = true;
        var indx = workSheet.IndexOf(record);
        workSheet.RemoveAt(indx);
        workSheet.Insert(indx, record);
    }
    /// <summary>
    /// record.Save returns a success flag and an event. On success the event is sent, every row
    /// leaves edit mode and the row is redrawn; on failure the row stays in edit mode and a message
    /// is shown.
    /// </summary>
    private async void ExecuteSave(TimesheetRecordVM record)
    {
        var x = record.Save();
        if (x.success)
        {
            SaveRecordCommand?.RaiseCanExecuteChanged();
            await messageStream.SendAsync(x.evt);
            foreach (var rec in workSheet)
            {
                rec.IsEditing = false;
            }
            var indx = workSheet.IndexOf(record);
            workSheet.RemoveAt(indx);
            workSheet.Insert(indx, record);
        }
        else
        {
            Message = "Please enter a valid start and finish time";
        }
    }

    bool CanSaveRecord(TimesheetRecordVM record)
    {
        return record.IsEditing;
    }

    /// <summary>
    /// Reverts the record's edits, takes every row out of edit mode and redraws the row.
    /// </summary>
    private void ExecuteCancelEdit(TimesheetRecordVM record)
    {
        record.CancelEdit();
        foreach (var rec in workSheet)
        {
            rec.IsEditing = false;
        }
        var indx = workSheet.IndexOf(record);
        workSheet.RemoveAt(indx);
        workSheet.Insert(indx, record);
    }
    /// <summary>
    /// The delete event from the record is sent without checking a result, then every row leaves
    /// edit mode and the row is redrawn in its new state.
    /// </summary>
    private async void ExecuteDelete(TimesheetRecordVM record)
    {
        var ev = record.Delete();
        SaveRecordCommand!.RaiseCanExecuteChanged();
        DeleteRecordCommand!.RaiseCanExecuteChanged();
        await messageStream.SendAsync(ev);
        foreach (var rec in workSheet)
        {
            rec.IsEditing = false;
        }
        var indx = workSheet.IndexOf(record);
        workSheet.RemoveAt(indx);
        workSheet.Insert(indx, record);
    }

    /// <summary>
    /// Also serves as the command's can-execute, so a null parameter disables the restore command.
    /// </summary>
    private bool CanRestore(TimesheetRecordVM? record) => record?.CanRestore == true;

    /// <summary>
    /// BeginRestore builds the command before anything is sent, and can-execute is re-queried right
    /// away and again in finally, so the button tracks the record's state during and after the
    /// send.
    /// </summary>
    private async void ExecuteRestore(TimesheetRecordVM? record)
    {
        if (!CanRestore(record))
        {
            return;
        }

        var command = record!.BeginRestore();
        RestoreRecordCommand!.RaiseCanExecuteChanged();

        try
        {
            var result = await messageStream.SendAsync(command);
            if (result.Success)
            {
                // The accepted command's result is handed back to the record; a failed result and
                // a thrown exception both end in RestoreFailed and are logged.
                record.RestoreSucceeded(command.Accept());
            }
            else
            {
                record.RestoreFailed();
                logger?.LogInfo(
                    "FMS work timesheet: restore failed for record {0}: {1}",
                    record.TimesheetConsolidatedId,
                    result.Message
                    );
            }
        }
        catch (Exception ex)
        {
            record.RestoreFailed();
            logger?.LogInfo(
                "FMS work timesheet: restore failed for record {0}: {1}",
                record.TimesheetConsolidatedId,
                ex
                );
        }
        finally
        {
            RestoreRecordCommand!.RaiseCanExecuteChanged();
        }
    }

    /// <summary>
    /// Reads the minimum-hours and lunch-length settings; if either is missing, only a configure
    /// prompt is shown.
    /// </summary>
    private async void ExecuteApplyLunch()
    {
        IsApplyingLunch = true;
        var minimumHours = localUserConfig.GetDouble("AutoLunch.MinimumHours");
        var lunchTime = localUserConfig.GetDouble("AutoLunch.LunchTime");
        if (minimumHours == null || lunchTime == null)
        {
            LunchMessage = "Please configure ...";
        }
        else
        {
            LunchMessage = "Making lunch...";
            // CookLunch checks the loaded rows against both settings and returns true with a
            // command when any row matches; the command's RecordIds count is then reported.
            if (FunctionLunchViewModel.CookLunch(
                workSheet,
                lunchTime.Value, minimumHours.Value,
                out SetLunchTimeCommand? cmd
                ))
            {
                await messageStream.SendAsync(cmd!);
                LunchMessage = $"{cmd!.RecordIds.Length} updated";
            }
            else
            {
                LunchMessage = "no matches";
            }
        }
        // The busy indicator is cleared first, and the status text stays visible for two seconds
        // before it is cleared.
        IsApplyingLunch = false;
        await Task.Delay(2000);
        LunchMessage = "";
    }

    private void ExecuteFunctionBatch()
    {
        // The batch panel gets the period start plus array snapshots of the reference lists as
        // they are at this moment.
        functionBatchVM.Load(startTime, allActivities.ToArray(), employees, locations.ToArray());
        FunctionVM = functionBatchVM;
        OnPropertyChanged(nameof(FunctionVM));
        OnPropertyChanged(nameof(IsFunctionMode));
    }

    private void ExecuteFunctionLunch()
    {
        FunctionVM = functionLunchVM;
        OnPropertyChanged(nameof(FunctionVM));
        OnPropertyChanged(nameof(IsFunctionMode));
    }

    private void ExecuteFunctionMidnight()
    {
        // The midnight panel is reloaded with the current period start each time it is opened.
        functionMidnightVM.Load(startTime);
        FunctionVM = functionMidnightVM;
        OnPropertyChanged(nameof(FunctionVM));
        OnPropertyChanged(nameof(IsFunctionMode));
    }

    private void ExecuteFunctionClose()
    {
        FunctionVM = null;
        OnPropertyChanged(nameof(FunctionVM));
        OnPropertyChanged(nameof(IsFunctionMode));
    }

    /// <summary>
    /// Replaces the worksheet with soft-deleted records for the current period, ignoring every
    /// filter.
    /// </summary>
    private async void ExecuteShowDeleted()
    {
        await runQueryDeleted(startTime, endTime);
    }

    public override string Title => "Timesheet";

    bool filterHourlyOnly;

    /// <summary>
    /// Only the first navigation does anything extra. If nothing is busy, it sets the period to
    /// today and calls onPeriodChanged with today 00:00 to tomorrow 00:00. hasBegun is set before
    /// that call so runQuery does not return early.
    /// </summary>
    public override void OnNavigatedTo()
    {
        base.OnNavigatedTo();
        if (!hasBegun)
        {
            hasBegun = true;
            if (!periodVM.IsWorking)
            {
                periodVM.SetPeriod(DateTime.Today, DateTime.Today);
                this.onPeriodChanged((DateTime.Today.Date, DateTime.Today.Date.AddDays(1.0)));
            }
        }
    }

    /// <summary>
    /// Re-announces the state that depends on the busy flag: total hours, whether export can run,
    /// and IsWorking.
    /// </summary>
    void raise()
    {
        OnPropertyChanged(nameof(TotalHours));
        ExportCommand!.RaiseCanExecuteChanged();
        OnPropertyChanged(nameof(IsWorking));
    }

    /// <summary>
    /// Set to 30 days before today on the first reference load; before that it holds DateTime's
    /// default, so the check in onPeriodChanged is false.
    /// </summary>
    DateTime activeWindowStart;
    /// <summary>
    /// Reference data loads only while employees is null or empty. employees is assigned only after
    /// all five queries succeed, so a failed load is retried on the next query. The static
    /// active-activity list is filled once afterwards.
    /// </summary>
    async Task loadLists()
    {
        if ((employees == null) || (employees.Length == 0))
        {
            this.activeWindowStart = DateTime.Today.AddDays(-30);
            Message = "Initialising...";
            var totalTimer = Stopwatch.StartNew();
            logger?.LogInfo("FMS work timesheet: reference data initialising");
            try
            {
                // The five reference queries run concurrently; Task.WhenAll throws if any of them
                // fails, and that skips everything below it in the try block.
                var empTask = TimedAsync("employees", () => employeeQuery.GetAllAsync());
                var conTask = TimedAsync("contractors", () => contractorQuery.GetAllAsync());
                var actTask = TimedAsync("activities", () => workQuery.GetActivitiesAsync());
                var locTask = TimedAsync("locations", () => locationQuery.GetAllAsync());
                // Active locations are those in the window from activeWindowStart up to tomorrow.
                var activeLocTask = TimedAsync("active locations", () => locationQuery.GetActiveAsync(activeWindowStart, DateTime.Today.AddDays(1)));

                await Task.WhenAll(empTask, conTask, actTask, locTask, activeLocTask);

                var materialiseTimer = Stopwatch.StartNew();
                employees = (await empTask).ToArray();
                var cons = (await conTask).OrderBy(a => a.ContractorName).ToArray();
                // Activities are sorted by category, then order, then description; archived ones
                // are dropped from the filter and editing lists but kept in allActivities.
                var allacts = (await actTask).OrderBy(a => a.Category).ThenBy(b => b.Order).ThenBy(c => c.Description).ToArray();
                var acts = allacts.Where(a => !a.Archived).ToArray();
                var locs = (await locTask).ToArray();
                var activeLocs = (await activeLocTask).ToArray();
                logger?.LogInfo(
                    "FMS work timesheet: reference data materialised after {0} ms; employees={1}, contractors={2}, activities={3}, activeActivities={4}, locations={5}, activeLocations={6}",
                    materialiseTimer.ElapsedMilliseconds,
                    employees.Length,
                    cons.Length,
                    allacts.Length,
                    acts.Length,
                    locs.Length,
                    activeLocs.Length
                    );

                var uiTimer = Stopwatch.StartNew();
                // Placeholder meaning "any contractor"; its id of -1 is recognised by
                // readContractorFilter.
                contractors.Add(Contractor.CreateEmpty(-1, ""));
                foreach (var c in cons)
                {
                    contractors.Add(c);
                }

                foreach (var a in acts)
                {
                    activities.Add(a);
                }

                foreach (var a in allacts)
                {
                    allActivities.Add(a);
                }

                foreach (var l in locs)
                {
                    this.locations.Add(l);
                }
                // The location selector gets the full list first and then the subset marked
                // active.
                LocationVM.LoadAll(locations);
                LocationVM.SetActive(activeLocs);
                logger?.LogInfo(
                    "FMS work timesheet: reference data UI collections populated after {0} ms",
                    uiTimer.ElapsedMilliseconds
                    );

                logger?.LogInfo(
                    "FMS work timesheet: reference data initialised after {0} ms",
                    totalTimer.ElapsedMilliseconds
                    );
            }
            catch (Exception ex)
            {
                logger?.LogInfo(
                    "FMS work timesheet: reference data initialisation failed after {0} ms: {1}",
                    totalTimer.ElapsedMilliseconds,
                    ex
                    );
                Message = "ERROR!! " + ex.Message;
                // The error stays on screen for five seconds while the busy flag is still set,
                // then the message is cleared.
                await Task.Delay(5000);
            }
            Message = null;
        }
        // The copy is taken before the blank entry is inserted, so the shared static list holds
        // only real activities.
        if (StaticActivitiesActive == null)
        {
            var staticTimer = Stopwatch.StartNew();
            StaticActivitiesActive = [];
            foreach (var a in activities)
            {
                StaticActivitiesActive.Add(a);
            }
            activities.Insert(0, TimesheetActivity.Empty(" "));
            logger?.LogInfo(
                "FMS work timesheet: static active activities populated after {0} ms",
                staticTimer.ElapsedMilliseconds
                );
        }
    }

    /// <summary>
    /// Times one reference query and logs how long it took. A failure is logged and rethrown with
    /// throw; so the stack trace is kept and Task.WhenAll in loadLists still sees it.
    /// </summary>
    private async Task<T> TimedAsync<T>(string name, Func<Task<T>> action)
    {
        var timer = Stopwatch.StartNew();
        try
        {
            var result = await action();
            logger?.LogInfo(
                "FMS work timesheet: reference query {0} completed after {1} ms",
                name,
                timer.ElapsedMilliseconds
                );
            return result;
        }
        catch (Exception ex)
        {
            logger?.LogInfo(
                "FMS work timesheet: reference query {0} failed after {1} ms: {2}",
                name,
                timer.ElapsedMilliseconds,
                ex
                );
            throw;
        }
    }

    /// <summary>
    /// Stores the new range and reloads the midnight panel with the start date if it is the one
    /// shown. If the start falls before the window whose active locations were loaded,
    /// LocationVM.NonArchived is called; then the query re-runs.
    /// </summary>
    async void onPeriodChanged((DateTime startTime, DateTime endTime) period)
    {
        this.startTime = period.startTime;
        this.endTime = period.endTime;
        if (FunctionVM == functionMidnightVM)
        {
            functionMidnightVM.Load(this.startTime.Date);
        }
        if (this.startTime.Date < activeWindowStart)
        {
            LocationVM.NonArchived();
        }
        await filterChanged();
    }

    /// <summary>
    /// Only the period, employee and activity go to the server; contractor, location, station and
    /// hourly filters are applied here in that order. The result is sorted newest first by start,
    /// or by finish when there is no start, then by finish, then by employee id.
    /// </summary>
    async Task runQuery(
        DateTime startTime,
        DateTime endTime,
        int? employeeId,
        int? activityId,
        string? station,
        int? contractorId,
        int[] locationIds
        )
    {
        // A cheap early exit; the check is repeated inside the lock so the test and the set happen
        // together.
        if (!hasBegun || periodVM.IsWorking)
        {
            return;
        }
        lock (lockObj)
        {
            if (periodVM.IsWorking)
            {
                return;
            };
            periodVM.IsWorking = true;
        }
        workSheet.Clear();
        raise();
        await loadLists();
        Message = "Loading...";
        try
        {
            var records = await workQuery.GetTimesheetAsync(
                startTime,
                endTime,
                employeeId,
                activityId
                );

            var vms =
                TimesheetRecordVM
                .FromRecords(
                    records,
                    employees!,
                    contractors!,
                    allActivities!,
                    locations!
                    );

            var cvms =
                contractorId.HasValue
                ? vms.Where(a => a.ContractorId == contractorId.Value)
                : vms;

            // An empty id array means no location filter; once ids are given, records with no
            // location are excluded.
            var lvms =
                locationIds.Length != 0
                ? cvms.Where(a => a.Location != null &&
                    locationIds.Contains(a.Location.Id)
                    )
                : cvms;

            var svms =
                station != null
                ? lvms.Where(a => a.Station == station)
                : lvms;

            foreach (var rec in (filterHourlyOnly
                            ? svms.Where(a => a.IsHourly!)
                            : svms)
                        .OrderByDescending(a => (a.StartTime ?? a.FinishTime))
                        .ThenByDescending(a => a.FinishTime ?? a.StartTime)
                        .ThenBy(a => a.EmployeeId)
                    )
            {
                workSheet.Add(rec);
            }

            // The handler is detached while the station list is rebuilt, so clearing and refilling
            // it does not start queries. Station options come from every server record, before the
            // client-side filters.
            StationList.CurrentChanged -= FilterList_CurrentChanged;
            var stationNames =
                records
                .Where(a => a.StationName != null)
                .Select(a => a.StationName!)
                .Distinct();
            var sortedStationNames =
                from a in stationNames
                orderby a
                select a;
            stations.Clear();
            stations.Add("");
            foreach (var stationName in sortedStationNames)
            {
                stations.Add(stationName);
            }
            StationList.CurrentChanged += FilterList_CurrentChanged;
            // Restores the previous station selection; any requery this triggers returns at the
            // busy check because IsWorking is still true.
            StationList.MoveCurrentTo(station);
        }
        catch (Exception ex)
        {
            Message = "ERROR!! " + ex.Message;
            await Task.Delay(5000);
        }
        // Reached after both success and the error delay, so the busy flag is cleared either way.
        periodVM.IsWorking = false;
        raise();
        Message = null;
    }

    /// <summary>
    /// Reads all five filters at call time and queries with the stored period.
    /// </summary>
    async Task filterChanged()
    {
        var empId = readEmployeeFilter();
        var actId = readActivityFilter();
        var stationId = readStationFilter();
        var conId = readContractorFilter();
        var locIds = readLocationFilter();
        await runQuery(startTime, endTime, empId, actId, stationId, conId, locIds);
    }

    /// <summary>
    /// Loads soft-deleted timesheet records for the date range, regardless
    /// of whether any typed filters are active.
    /// </summary>
    async Task runQueryDeleted(DateTime startTime, DateTime endTime)
    {
        // Unlike runQuery, this does not wait for hasBegun; it shares the same busy guard.
        if (periodVM.IsWorking)
        {
            return;
        }
        lock (lockObj)
        {
            if (periodVM.IsWorking)
            {
                return;
            };
            periodVM.IsWorking = true;
        }
        workSheet.Clear();
        raise();
        await loadLists();
        Message = "Loading deleted timesheets...";
        try
        {
            var records = await workQuery.GetTimesheetDeletedAsync(startTime, endTime);
            var vms = TimesheetRecordVM.FromRecords(
                records, employees!, contractors!, allActivities!, locations!);
            foreach (var rec in vms
                .OrderByDescending(a => a.StartTime ?? a.FinishTime)
                .ThenByDescending(a => a.FinishTime ?? a.StartTime)
                .ThenBy(a => a.EmployeeId))
            {
                workSheet.Add(rec);
            }
            Message = null;
        }
        catch (Exception ex)
        {
            logger?.LogInfo(
                "FMS work timesheet: deleted query failed for {0:yyyy-MM-dd} to {1:yyyy-MM-dd}: {2}",
                startTime, endTime, ex);
            // The error text is left on screen and is cleared only by a later assignment to
            // Message.
            Message = "Unable to load deleted timesheets: " + ex.Message;
        }
        periodVM.IsWorking = false;
        raise();
    }

    /// <summary>
    /// Relies on employees being loaded. Input is parsed with int.TryParse, so " 0123" becomes 123
    /// and is stored as "123" when that employee exists; an unknown id or non-numeric text stores
    /// "".
    /// </summary>
    bool processEmployeeInput(string? text)
    {
        bool valid = false;
        bool changed = false;
        if (int.TryParse(text, out var employeeId))
        {
            if (employees!.Any(a => a.EmployeeId == employeeId))
            {
                valid = true;
                changed = employeeId.ToString() != employeeIdText;
            }
        }
        if (!valid)
        {
            changed = !string.IsNullOrEmpty(employeeIdText);
            employeeIdText = "";
        }
        else
        {
            employeeIdText = employeeId.ToString();
        }
        OnPropertyChanged(nameof(EmployeeIdText));
        // A query is started for a valid id that differs from the one already shown, or when a
        // previous id is cleared, so typing the same id again does nothing.
        return changed;
    }

    /// <summary>
    /// Validates the stored text against the loaded employees again, giving null, which means no
    /// employee filter, for blank or unknown ids.
    /// </summary>
    int? readEmployeeFilter()
    {
        int? employeeId = null;
        if (int.TryParse(employeeIdText, out var x))
        {
            if (employees!.Any(a => a.EmployeeId == x))
            {
                employeeId = x;
            }
        }
        return employeeId;
    }
    int? readActivityFilter()
    {
        // An activity id of -1 means no activity filter.
        int? activityId = null;
        if (FilteringActivityList.CurrentItem is TimesheetActivity selectedActivity)
        {
            if (selectedActivity.Id != -1)
            {
                activityId = selectedActivity.Id;
            }
        }
        return activityId;
    }

    string? readStationFilter()
    {
        string? station = null;
        if (StationList.CurrentItem is string sta)
        {
            // The blank first entry, or any whitespace-only name, means no station filter.
            if (!string.IsNullOrWhiteSpace(sta))
            {
                station = sta;
            }
        }
        return station;
    }

    int? readContractorFilter()
    {
        int? selectedContractor = null;
        if (ContractorList.CurrentItem is Contractor selectCon)
        {
            // The -1 placeholder added in loadLists means no contractor filter.
            if (selectCon.Id != -1)
            {
                selectedContractor = selectCon.Id;
            }
        }
        return selectedContractor;
    }

    int[] readLocationFilter()
    {
        // An empty array means no location filter in runQuery.
        return LocationVM.SelectedIds;

    }

    private async void lunchSettingsSaved(bool saved)
    {
        // The panel is closed only when the save reports success.
        if (saved)
        {
            ExecuteFunctionClose();
        }
    }

    /// <summary>
    /// Uses the same busy guard and reference load as runQuery. It lists possible midnight
    /// clock-off matches from the period start within maxHours, ignores every filter, and sorts
    /// newest first.
    /// </summary>
    private async void midnightQuery(int maxHours)
    {
        if (periodVM.IsWorking)
        {
            return;
        }
        lock (lockObj)
        {
            if (periodVM.IsWorking)
            {
                return;
            };
            periodVM.IsWorking = true;
        }
        workSheet.Clear();
        raise();
        await loadLists();
        try
        {
            var records = await workQuery.GetPossibleMidnightClockOffMatchesAsync(startTime, maxHours);

            var vms =
                TimesheetRecordVM
                .FromRecords(
                    records,
                    employees!,
                    contractors!,
                    allActivities!,
                    locations!
                    );

            foreach (var rec in vms
                        .OrderByDescending(a => (a.StartTime ?? a.FinishTime))
                    )
            {
                workSheet.Add(rec);
            }
            Message = null;
        }
        catch (Exception ex)
        {
            logger?.LogInfo(
                "FMS work timesheet: midnight query failed: {0}",
                ex
                );
            Message = "ERROR!! " + ex.Message;
        }
        periodVM.IsWorking = false;
        raise();
    }

    /// <summary>
    /// Sends a match command with a new id for the period start and maxHours. The worksheet is
    /// neither cleared nor reloaded; the message shows the error text or is cleared on success.
    /// </summary>
    private async void midnightMatch(int maxHours)
    {
        if (periodVM.IsWorking)
        {
            return;
        }
        lock (lockObj)
        {
            if (periodVM.IsWorking)
            {
                return;
            };
            periodVM.IsWorking = true;
        }
        raise();
        try
        {
            var cmd = new Yummy.Work.Timesheet.MatchMidnightClockOffsCommand(
                Guid.NewGuid(),
                startTime,
                maxHours);
            var result = await messageStream.SendAsync(cmd);
            Message = result.Success ? null : "ERROR!! " + result.Message;
        }
        catch (Exception ex)
        {
            logger?.LogInfo(
                "FMS work timesheet: midnight match failed: {0}",
                ex
                );
            Message = "ERROR!! " + ex.Message;
        }
        periodVM.IsWorking = false;
        raise();
    }

    /// <summary>
    /// Runs once, guarded by isDisposed. It detaches the list-view handlers, disposes every stored
    /// subscription, and then disposes the child view models that implement IDisposable.
    /// </summary>
    public void Dispose()
    {
        if (isDisposed)
        {
            return;
        }

        isDisposed = true;

        // The null checks cover an instance built with the parameterless constructor, where these
        // views are never created.
        if (FilteringActivityList != null)
        {
            FilteringActivityList.CurrentChanged -= FilterList_CurrentChanged;
        }

        if (ContractorList != null)
        {
            ContractorList.CurrentChanged -= FilterList_CurrentChanged;
        }

        if (StationList != null)
        {
            StationList.CurrentChanged -= FilterList_CurrentChanged;
        }

        if (EditingActivityList != null)
        {
            EditingActivityList.CurrentChanged -= EditingActivityList_CurrentChanged;
        }

        foreach (var subscription in subscriptions)
        {
            subscription?.Dispose();
        }
        subscriptions.Clear();

        (periodVM as IDisposable)?.Dispose();
        (functionBatchVM as IDisposable)?.Dispose();
        (functionLunchVM as IDisposable)?.Dispose();
        (functionMidnightVM as IDisposable)?.Dispose();
        (LocationVM as IDisposable)?.Dispose();
    }
}
