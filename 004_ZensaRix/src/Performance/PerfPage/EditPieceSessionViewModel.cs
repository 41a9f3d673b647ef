/*
 * Collects a piecework entry (date, activity, location, unit, rate, start and finish times, lunch,
 * and per-employee quantities), validates it, and publishes the result as a PieceworkBatch on
 * Saved rather than storing it itself. LoadSession fills the activity, location and employee lists
 * once, then selects the session's location. FixLocationCommand sends a location change through
 * the message stream and reloads. Any change to a work row re-resolves employee names, tops up
 * blank rows and re-runs CanSave, whose validation also sets ErrorMessage. The isSaving flag
 * blocks a save or fix while another is in progress, and raise() disables both commands during
 * that time.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Yummy.Work;
using System.Collections.ObjectModel;
using Prism.Events;
using Prism.Commands;
using Yummy.App;
using ZensaRix.Work;
using Yummy.Performance;
using System.Windows.Data;
using Yummy.Employees;
using Yummy.List;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using Yummy.Types;
using ZensaRix.Shell;

namespace ZensaRix.Performance.PerfPage;

public class EditPieceSessionViewModel : BindableBase, ISessionAction
{
/// <summary>
/// Number of blank rows created by ExecuteCancel, which also runs during construction.
/// </summary>
private const int const_no_of_workers = 3;
/// <summary>
/// Minimum count of rows without an employee that ensureEmptyLines tries to keep at the end of the
/// list.
/// </summary>
private const int const_trailing_no_empty_lines = 2;

private readonly Yummy.Types.IMessageStream mediator;
private readonly Yummy.App.FarmAppSettings appSettings;
private readonly Yummy.Employees.IEmployeeClient employeeQuery;
private readonly Yummy.List.ILocationQuery locationQuery;
private readonly Yummy.Work.IActivityQuery activityQuery;
private Yummy.Performance.ISessionStats currentSession;

public ObservableCollection<PiecemealRecordVM> WorkItems { get; private set; } = new ObservableCollection<PiecemealRecordVM>();
/// <summary>
/// Holds one subscription per row to that row's DataChanged stream. The list is disposed and
/// rebuilt whenever WorkItems changes.
/// </summary>
public List<IDisposable> workItemSubscriptions = new List<IDisposable>();
private List<EmployeeSummary> employees;
private DateTime? workDate;

private ObservableCollection<TimesheetActivity> activities;
public ListCollectionView Activities { get; private set; }

private ObservableCollection<Location> locations;
public ListCollectionView Locations { get; private set; }

private decimal _rate;
public decimal Rate { get { return _rate; } set { _rate = value; OnPropertyChanged(nameof(Rate)); OnPropertyChanged(nameof(RateText)); this.SaveWorkCommand?.RaiseCanExecuteChanged(); } }
/// <summary>
/// Returns whichever format is longer, so values with two or fewer decimals show as money, e.g. 1.5
/// gives "1.50", while finer rates keep their digits, e.g. 0.125 gives "0.125" instead of "0.13".
/// </summary>
public string RateText { get { 
  var txt1 = _rate.ToString("0.#########");
  var txt2 = _rate.ToString("N2");
  if ( txt2.Length >= txt1.Length ) {
    return txt2;
  }
  return txt1;
  } 
    set { 
    // Text that does not parse leaves the rate at 0, which validateInput rejects as "bad rate".
    if ( !decimal.TryParse(value, out _rate ) ) {
      _rate = 0;
    }
    OnPropertyChanged(nameof(RateText)); 
    this.SaveWorkCommand?.RaiseCanExecuteChanged();
  }}
private string _unit;
public string Unit { get { return _unit; } set { _unit = value; OnPropertyChanged(nameof(Unit)); this.SaveWorkCommand?.RaiseCanExecuteChanged(); } }

private string _startTime;
public string StartTime { get { return _startTime; } set { _startTime = value; OnPropertyChanged(nameof(StartTime)); this.SaveWorkCommand?.RaiseCanExecuteChanged(); } }
private string _finishTime;
public string FinishTime { get { return _finishTime; } set { _finishTime = value; OnPropertyChanged(nameof(FinishTime)); this.SaveWorkCommand?.RaiseCanExecuteChanged(); } }
private decimal _lunchTimeMinutes;
/// <summary>
/// Values up to 1 are taken as hours and converted to minutes, e.g. 0.5 becomes 30. Larger values
/// are kept as minutes, so 45 stays 45.
/// </summary>
public decimal LunchTime { get { return _lunchTimeMinutes; } set { if (value > 1.0m) _lunchTimeMinutes = value; else _lunchTimeMinutes = value * 60.0m; OnPropertyChanged(nameof(LunchTime)); this.SaveWorkCommand?.RaiseCanExecuteChanged(); } }

private string message;
public string Message { get { return message; } set {
    message = value; OnPropertyChanged(nameof(Message));
}}
public bool HasMessage => !string.IsNullOrEmpty(message);

private string errormessage;
public string ErrorMessage
{ get { return errormessage; } set { 
    errormessage = value; 
    OnPropertyChanged(nameof(ErrorMessage)); 
    OnPropertyChanged(nameof(HasErrorMessage));
}}
public bool HasErrorMessage => !string.IsNullOrEmpty(errormessage);

private Subject<bool> addRequestedSubject = new();
public IObservable<bool> AddRequested => addRequestedSubject.AsObservable();

/// <summary>
/// Subscribers receive each finished batch. OnNext runs them synchronously before ExecuteSave
/// clears isSaving.
/// </summary>
private Subject<PieceworkBatch> savedSubject = new();
public IObservable<PieceworkBatch> Saved => savedSubject.AsObservable();

private bool isSaving;

// SaveWorkCommand
public DelegateCommand SaveWorkCommand { get; private set; }

public DelegateCommand CancelCommand { get; private set; }
public DelegateCommand FixLocationCommand { get; private set; }

/// <summary>
/// Leaves the services and commands unset. The property setters use ?. so they tolerate the null
/// SaveWorkCommand.
/// </summary>
public EditPieceSessionViewModel()
  {
          }

public EditPieceSessionViewModel(IMessageStream mediator, FarmAppSettings appSettings, IEmployeeClient employeeQuery, ILocationQuery locationQuery, IActivityQuery activityQuery)
  {
    this.mediator = mediator;
    this.appSettings = appSettings;
    this.employeeQuery = employeeQuery;
    this.locationQuery = locationQuery;
    this.activityQuery = activityQuery;
    CancelCommand = new DelegateCommand(ExecuteCancel);
    SaveWorkCommand = new DelegateCommand(ExecuteSave, CanSave);
    FixLocationCommand = new DelegateCommand(ExecuteFixLocation, CanFix);

    activities = new ObservableCollection<TimesheetActivity>();
    Activities = new ListCollectionView(activities);

    locations = new ObservableCollection<Location>();
    Locations = new ListCollectionView(locations);

    // Subscribed before ExecuteCancel, so the initial blank rows get their DataChanged
    // subscriptions.
    WorkItems.CollectionChanged += WorkItems_CollectionChanged;
    
    ExecuteCancel();
    setDefaults(); // must be after execute cancel, to clear!
  }

  /// <summary>
  /// Every add or clear drops all subscriptions and resubscribes every row, so each row stays
  /// observed exactly once.
  /// </summary>
  private void WorkItems_CollectionChanged(object? sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
  {
    foreach ( var d in workItemSubscriptions ) {
      d.Dispose();
    }
    workItemSubscriptions.Clear();
    foreach ( var item in WorkItems ) {
      workItemSubscriptions.Add(item.DataChanged.Subscribe(CheckData));
    }
  }

  /// <summary>
  /// The pushed value is ignored. Rows whose ID has no match in employees are named "Not found",
  /// and ExecuteSave then skips them.
  /// </summary>
  private void CheckData(bool mock) {
    foreach ( var item in WorkItems ) {
      var emp = employees.SingleOrDefault(a => a.EmployeeId == item.EmployeeId);
      item.Name = emp == null ? "Not found" : emp.DisplayName;
    }
    // Adding a row here raises CollectionChanged again, which resubscribes all rows.
    ensureEmptyLines();
    SaveWorkCommand.RaiseCanExecuteChanged();
  }

  public DateTime? WorkDate { get { return workDate; }
    set { workDate = value; OnPropertyChanged(nameof(WorkDate)); SaveWorkCommand?.RaiseCanExecuteChanged(); } }
  public string Title => "edit";

  /// <summary>
  /// Replaces all rows with three blank ones and restores default values. setDefaults reassigns
  /// workDate to itself, so the chosen date survives.
  /// </summary>
  private void ExecuteCancel()
  {
      clearWorkItems();
      addWorkLines(const_no_of_workers);
      setDefaults();
  }

  /// <summary>
  /// Re-running validation on each query also refreshes ErrorMessage, so the user sees the first
  /// failing rule.
  /// </summary>
  private bool CanSave()
  {
    if (isSaving) {
      return false;
    }

    var r = validateInput();
    ErrorMessage = r.Item2;
    return r.Item1;
  }

  /// <summary>
  /// Re-queries both commands so they pick up changes to isSaving.
  /// </summary>
  private void raise() {
      SaveWorkCommand.RaiseCanExecuteChanged();
      FixLocationCommand.RaiseCanExecuteChanged();
  }

  /// <summary>
  /// CanSave has already parsed the same date and time strings, so the TryParse checks below
  /// normally succeed.
  /// </summary>
  private void ExecuteSave()
  {
    if (!WorkDate.HasValue) {
      return;
    }

    if (isSaving) {
      return;
    }
    isSaving = true;
    raise();

    Message = "Saving...";

    var activity = Activities.CurrentItem as TimesheetActivity;
    var location = Locations.CurrentItem as Location;

    var unit = Unit;
    // For example "Picking (per bin)". Anything longer than 30 characters is cut to 27 and
    // followed by "...", which gives exactly 30.
    var description = activity.Description + " (per " + Unit + ")";
    if ( description.Length > 30) {
      description = description.Substring(0,27) + "...";
    }
    // The date is formatted as yyyy-MM-dd and the time text is appended after a space, e.g. "...
    // 06:00", so any format DateTime.TryParse accepts works.
    var stTS = WorkDate.Value.ToString("yyyy-MM-dd") + " " + StartTime;
    var fnTS = WorkDate.Value.ToString("yyyy-MM-dd") + " " + FinishTime;

    DateTime s,e;
    if ( !DateTime.TryParse(stTS,out s) ) {
      return;
    }
    if ( !DateTime.TryParse(fnTS, out e) ) {
      return;
    }

    // TryParse yields an unspecified-kind DateTime, which the DateTimeOffset constructor treats as
    // local time.
    var stOffset = new DateTimeOffset(s);
    var fnOffiset = new DateTimeOffset(e);

    // For example, 30 minutes becomes 0.5 hours.
    var lunchHours = _lunchTimeMinutes / 60m;
    // Shared by the batch and every record in it, so they can be linked.
    Guid batchId = Guid.NewGuid();

    Message = null;

    var crs = new List<CustomPieceworkRecord>();

    // save them each as a record
    foreach ( var item in WorkItems.Where(a => a.EmployeeId != 0 && a.Quantity >= 0 && !string.IsNullOrEmpty(a.Name) && a.Name != "Not found") ) {
      item.BatchId = batchId;
      item.Description = description;
      crs.Add(item.ToPiecemealRecord());
    }

    // save them all as a batch
    var batch = new PieceworkBatch(batchId, description,
      WorkDate.Value,
      unit, 
      Rate, 
      lunchHours, 
      activity.Id, 
      true, 
      stOffset,
      fnOffiset, 
      appSettings.FarmUser.Username, 
      appSettings.StationName,
      DateTimeOffset.Now,crs,location?.Id);
    savedSubject.OnNext(batch);

    isSaving = false;
    raise();
  }

  /// <summary>
  /// Changes the loaded session's location to the selected one. It needs a selected location and a
  /// session with a SessionId.
  /// </summary>
  private async void ExecuteFixLocation() {
    var l = Locations.CurrentItem as Location;
    if (l == null)
    {
        return;
    }
    if (currentSession?.SessionId == null)
    {
      return;
    }
    if (isSaving)
    {
      // Determine if we are already saving
      return;
    }
    isSaving = true;
    raise();

    Message = "change location to " + l.DisplayName;

    var cmd = new FixPieceSessionLocationCommand(Guid.NewGuid(), currentSession.SessionId.Value, l.Id);
    var res = await mediator.SendAsync(cmd);
    if (!res.Success)
    {
      Message = res.Message;
    } else {
      Message = "Location changed. You should reload.";
      // After the change succeeds, the session is loaded again with no performance records.
      await LoadSession(currentSession,null);
    }
    isSaving = false;
    raise();
  }
  /// <summary>
  /// Enabled only when a location is selected and no save or fix is in progress.
  /// </summary>
  private bool CanFix()
  {
    if (isSaving)
    {
      return false;
    }
    return Locations.CurrentItem != null;
  }

  
  private void setDefaults()
  {
    Rate = 0.00m;
    Unit = "";
    StartTime = "06:00";
    FinishTime = "18:00";
    LunchTime = 0m;
    WorkDate = workDate;
  }


  private void addWorkLines(int count) {
    for (var i = 0; i < count; i += 1 ) {
      addWorkLine();
    }
  }
  /// <summary>
  /// New rows start with Id -1 and quantity 0. Their EmployeeId is not set here, and blank rows are
  /// the ones whose EmployeeId is 0.
  /// </summary>
  private void addWorkLine() {
    var w = new PiecemealRecordVM();
    w.Id = -1;
    w.Quantity = 0m;
    WorkItems.Add(w);
  }

  /// <summary>
  /// Subscriptions are disposed before Clear. Clear's CollectionChanged event then resubscribes
  /// over an empty list.
  /// </summary>
  private void clearWorkItems() {
    foreach ( var d in workItemSubscriptions ) {
      d.Dispose();
    }
    workItemSubscriptions.Clear();

    WorkItems.Clear();
  }

  /// <summary>
  /// Adds at most one row per call, when fewer than two rows lack an employee. For example, with 3
  /// rows and 2 filled, 2 &gt; 3 - 2, so a fourth row is added.
  /// </summary>
  private void ensureEmptyLines() {
    var nonZero = WorkItems.Where(a => a.EmployeeId != 0).Count();
    if (nonZero > WorkItems.Count - const_trailing_no_empty_lines) {
      // add a new line
      addWorkLine();
    }
  }

  /// <summary>
  /// Checks rules in a fixed order and returns the message of the first one that fails, or (true,
  /// null) when all pass. The order decides which message ErrorMessage shows.
  /// </summary>
  private (bool, string) validateInput()
  {

    if (!WorkDate.HasValue) {
      return (false, "Enter date");
    }
    if ((Activities.CurrentItem is TimesheetActivity) == false)
    {
      return (false, "Enter activity");
    }
    if ((Locations.CurrentItem is Location) == false)
    {
      return (false, "Choose location");
    }

    if ( string.IsNullOrWhiteSpace(Unit)) {
      return (false, "Enter unit");
    }

    if (string.IsNullOrWhiteSpace(StartTime)) {
      return (false, "Start");
    }
    if (string.IsNullOrWhiteSpace(FinishTime)) {
      return (false, "Finish");
    }
    var stTS = WorkDate.Value.ToString("yyyy-MM-dd") + " " + StartTime;
    var fnTS = WorkDate.Value.ToString("yyyy-MM-dd") + " " + FinishTime;

    DateTime s, e;
    if ( !DateTime.TryParse(stTS, out s)) {
        return (false, "Bad start");
    }
    if (!DateTime.TryParse(fnTS, out e)) {
        return (false, "Bad finish");
    }
    if ( _lunchTimeMinutes < 0)
    {
        return (false, "bad lunch");
    }
    if (Rate <= 0)
    {
      return (false, "bad rate");
    }
    var nonZero = WorkItems.Where(a => a.EmployeeId != 0).Count();
    if ( nonZero == 0) {
      return (false, "enter data");
    }

    if (WorkItems.Any(a => a.EmployeeId != 0 && a.Quantity == 0) ) {
      return (false, "zero quantity");
    }

    // Detects duplicates by comparing the count of distinct non-zero IDs with the count of
    // non-zero rows. For example, IDs 5, 7, 5 give 2 against 3, and the message names ID 5.
    var dupIds = WorkItems.Select(a => a.EmployeeId).Where(a => a != 0).Distinct();
    if ( dupIds.Count() != WorkItems.Where(a => a.EmployeeId != 0).Count()) {
      var dupId = WorkItems.GroupBy(a => a.EmployeeId).Where(a => a.Count() > 1).FirstOrDefault();
      return (false, $"ID {dupId.Key} appears more than once");
    }

    return (true,null);
  }

  /// <summary>
  /// Clears both pick lists and then runs the three queries concurrently. Results are added only
  /// after all of them complete.
  /// </summary>
  private async ValueTask LoadLists()
  {
    activities.Clear();
    locations.Clear();
    var tA = activityQuery.GetAllAsync();
    var tL = locationQuery.GetAllAsync();
    var tE = employeeQuery.GetAllAsync();
    await Task.WhenAll(tA, tL, tE);
    var acts = await tA;
    var locs = await tL;
    IEnumerable<EmployeeSummary> eList = await tE;
    foreach (var item in acts)
    {
      this.activities.Add(item);
    }
  
    foreach (var item in locs)
    {
      this.locations.Add(item);
    }

    employees = eList.ToList();
  }

  

  /// <summary>
  /// The lists load only on the first call, while employees is still null. If the session's
  /// location is not in the list, MoveCurrentTo(null) leaves nothing selected, so CanFix is false
  /// and validation reports "Choose location".
  /// </summary>
  public async Task LoadSession(ISessionStats session, IEnumerable<PerfWorkerPay> perfRecords)
  {
    Message = null;
    currentSession = session;

    if (employees == null) {
      await LoadLists();
    }

    var l = locations.FirstOrDefault(a => a.Id == session.LocationId);
     
    Locations.MoveCurrentTo(l);

    FixLocationCommand.RaiseCanExecuteChanged();
  }

 public void Clear()
  {

  }
}
