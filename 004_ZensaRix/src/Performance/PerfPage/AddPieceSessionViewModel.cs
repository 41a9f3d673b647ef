/*
 * Collects a piecework session on a form and publishes it through Saved. The constructor resets
 * the form with ExecuteCancel, which seeds blank worker rows. Any change to the row list
 * re-subscribes checkData to each row's DataChanged. checkData looks up names, keeps spare blank
 * rows and asks Save to re-query CanSave, which runs validateInput and shows its error.
 * ExecuteSave validates again, stamps the kept rows with a new batch id and description, and emits
 * a PieceworkBatch whose rate is 0.
 */
using System.Collections.ObjectModel;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Windows.Data;
using Prism.Commands;
using Yummy.App;
using Yummy.Employees;
using Yummy.List;
using Yummy.Types;
using Yummy.Work;
using ZensaRix.Work;

namespace ZensaRix.Performance.PerfPage;

/// <summary>
/// The form for adding a piecework session: activity, location, day, unit, start, lunch and finish,
/// and a quantity per worker. A valid form is published as a <see cref="PieceworkBatch"/> through
/// Saved; the subscriber sends it. The rate is set later, when the session's rates are approved.
/// </summary>
public class AddPieceSessionViewModel : BindableBase
{
    /// <summary>
    /// The number of blank worker rows the form holds after a reset.
    /// </summary>
    private const int const_no_of_workers = 3;
    /// <summary>
    /// The number of blank rows kept below the filled ones.
    /// </summary>
    private const int const_trailing_no_empty_lines = 2;

    private readonly FarmAppSettings farmApp;
    /// <summary>
    /// One subscription per row. They are disposed and rebuilt whenever WorkItems changes, so rows
    /// that were removed stop calling checkData.
    /// </summary>
    private readonly List<IDisposable> workItemSubscriptions = new();
    private readonly Subject<PieceworkBatch> savedSubject = new();
    /// <summary>
    /// Not readonly, because UpdateLists swaps in a new list.
    /// </summary>
    private List<EmployeeSummary> employees;
    private DateTime? workDate;
    private string unit;
    private string startTime;
    private string finishTime;
    /// <summary>
    /// Held in minutes; ExecuteSave divides by 60, so 30 becomes 0.5 hours in the batch.
    /// </summary>
    private decimal lunchTimeMinutes;
    private string errorMessage;

    public AddPieceSessionViewModel(List<EmployeeSummary> employees, ObservableCollection<TimesheetActivity> activities, FarmAppSettings farmApp, ObservableCollection<Location> locations)
    {
        this.farmApp = farmApp;
        this.employees = employees;
        Activities = new ListCollectionView(activities);
        Locations = new ListCollectionView(locations);
        // This is wired before ExecuteCancel runs, so the seeded rows are subscribed.
        WorkItems.CollectionChanged += (s, e) => resubscribe();
        SaveWorkCommand = new DelegateCommand(ExecuteSave, CanSave);
        CancelCommand = new DelegateCommand(ExecuteCancel);
        // At construction workDate is still null, so the date starts as today.
        ExecuteCancel();
    }

    public ObservableCollection<PiecemealRecordVM> WorkItems { get; } = new();
    public ListCollectionView Activities { get; private set; }
    public ListCollectionView Locations { get; private set; }
    public IObservable<PieceworkBatch> Saved => savedSubject.AsObservable();
    public DelegateCommand SaveWorkCommand { get; }
    public DelegateCommand CancelCommand { get; }

    /// <summary>
    /// Each setter re-queries Save, which refreshes ErrorMessage through CanSave.
    /// </summary>
    public DateTime? WorkDate { get => workDate; set { workDate = value; RaisePropertyChanged(nameof(WorkDate)); SaveWorkCommand.RaiseCanExecuteChanged(); } }
    public string Unit { get => unit; set { unit = value; RaisePropertyChanged(nameof(Unit)); SaveWorkCommand.RaiseCanExecuteChanged(); } }
    public string StartTime { get => startTime; set { startTime = value; RaisePropertyChanged(nameof(StartTime)); SaveWorkCommand.RaiseCanExecuteChanged(); } }
    public string FinishTime { get => finishTime; set { finishTime = value; RaisePropertyChanged(nameof(FinishTime)); SaveWorkCommand.RaiseCanExecuteChanged(); } }
    /// <summary>
    /// As in the edit form, 1 or less is hours (0.5 is 30 minutes) and more than 1 is minutes.
    /// </summary>
    public decimal LunchTime { get => lunchTimeMinutes; set { lunchTimeMinutes = value > 1.0m ? value : value * 60.0m; RaisePropertyChanged(nameof(LunchTime)); SaveWorkCommand.RaiseCanExecuteChanged(); } }
    public string ErrorMessage { get => errorMessage; private set { errorMessage = value; RaisePropertyChanged(nameof(ErrorMessage)); } }

    /// <summary>
    /// The overview reloads its lists in place; new employees are taken and the names looked up again.
    /// </summary>
    public void UpdateLists(List<EmployeeSummary> employees, ObservableCollection<TimesheetActivity> activities, ObservableCollection<Location> locations)
    {
        // UpdateLists makes new views only when the source collection differs, so an unchanged
        // list keeps its current selection. The checkData call then looks up every name again, so
        // a row marked "Not found" can pick up a newly loaded employee.
        this.employees = employees;
        if (Activities.SourceCollection != activities) { Activities = new ListCollectionView(activities); RaisePropertyChanged(nameof(Activities)); }
        if (Locations.SourceCollection != locations) { Locations = new ListCollectionView(locations); RaisePropertyChanged(nameof(Locations)); }
        checkData(true);
    }

    private void ExecuteCancel()
    {
        // The subscriptions are dropped first. Clearing and re-adding the rows fires
        // CollectionChanged, and that subscribes the new rows.
        foreach (var d in workItemSubscriptions) d.Dispose();
        workItemSubscriptions.Clear();
        WorkItems.Clear();
        for (var i = 0; i < const_no_of_workers; i++) addWorkLine();
        Unit = "";
        StartTime = "06:00";
        FinishTime = "18:00";
        LunchTime = 0m;
        // The previous date survives a cancel; only the first reset falls back to today.
        WorkDate = workDate ?? DateTime.Today;
    }

    /// <summary>
    /// Besides answering, CanSave has a side effect: it puts the first validation error into
    /// ErrorMessage.
    /// </summary>
    private bool CanSave()
    {
        var r = validateInput();
        ErrorMessage = r.error;
        return r.ok;
    }

    private void ExecuteSave()
    {
        if (!validateInput().ok) return;
        // validateInput has already checked that the current activity is a TimesheetActivity, so
        // the cast holds. The location may be null.
        var activity = (TimesheetActivity)Activities.CurrentItem;
        var location = Locations.CurrentItem as Location;
        var description = activity.Description + " (per " + Unit + ")";
        // The description is capped at 30 characters. For example, a 35-character text keeps its
        // first 27 characters plus "...".
        if (description.Length > 30) description = description.Substring(0, 27) + "...";
        var start = DateTime.Parse(WorkDate!.Value.ToString("yyyy-MM-dd") + " " + StartTime);
        var finish = DateTime.Parse(WorkDate.Value.ToString("yyyy-MM-dd") + " " + FinishTime);
        var batchId = Guid.NewGuid();

        var records = new List<CustomPieceworkRecord>();
        // A row is kept when it has an id, a non-negative quantity and a name that was found;
        // blank rows and unknown ids are left out.
        foreach (var item in WorkItems.Where(a => a.EmployeeId != 0 && a.Quantity >= 0 && !string.IsNullOrEmpty(a.Name) && a.Name != "Not found"))
        {
            item.BatchId = batchId;
            item.Description = description;
            records.Add(item.ToPiecemealRecord());
        }
        // The rate is 0 until the session's rates are approved, and the lunch is converted from
        // minutes to hours.
        var batch = new PieceworkBatch(batchId, description, WorkDate.Value, Unit, 0m, lunchTimeMinutes / 60m, activity.Id, true,
            new DateTimeOffset(start), new DateTimeOffset(finish), farmApp.FarmUser.Username, farmApp.StationName, DateTimeOffset.Now, records, location?.Id);
        savedSubject.OnNext(batch);
    }

    private (bool ok, string error) validateInput()
    {
        // The checks run in order, and the first failure gives the message shown.
        if (!WorkDate.HasValue) return (false, "Enter date");
        if (Activities.CurrentItem is not TimesheetActivity) return (false, "Enter activity");
        if (string.IsNullOrWhiteSpace(Unit)) return (false, "Enter unit");
        if (!DateTime.TryParse(WorkDate.Value.ToString("yyyy-MM-dd") + " " + StartTime, out _)) return (false, "Bad start");
        if (!DateTime.TryParse(WorkDate.Value.ToString("yyyy-MM-dd") + " " + FinishTime, out _)) return (false, "Bad finish");
        if (lunchTimeMinutes < 0) return (false, "bad lunch");
        var ids = WorkItems.Select(a => a.EmployeeId).Where(a => a != 0).ToArray();
        if (ids.Length == 0) return (false, "enter data");
        // Only rows with an id are checked, so the blank trailing rows do not block saving.
        if (WorkItems.Any(a => a.EmployeeId != 0 && a.Quantity == 0)) return (false, "zero quantity");
        // For ids [12, 7, 12], the group for 12 has two members, so the message is "ID 12 appears
        // more than once".
        var dup = ids.GroupBy(a => a).FirstOrDefault(g => g.Count() > 1);
        if (dup != null) return (false, $"ID {dup.Key} appears more than once");
        return (true, null);
    }

    private void addWorkLine()
    {
        WorkItems.Add(new PiecemealRecordVM { Id = -1, Quantity = 0m });
    }

    private void resubscribe()
    {
        foreach (var d in workItemSubscriptions) d.Dispose();
        workItemSubscriptions.Clear();
        // Every row's DataChanged drives checkData.
        foreach (var item in WorkItems) workItemSubscriptions.Add(item.DataChanged.Subscribe(checkData));
    }

    /// <summary>
    /// Each row edit looks up the names, keeps two blank rows at the end and re-checks Save.
    /// </summary>
    private void checkData(bool _)
    {
        foreach (var item in WorkItems.Where(a => a.EmployeeId != 0))
        {
            var emp = employees.FirstOrDefault(a => a.EmployeeId == item.EmployeeId);
            item.Name = emp == null ? "Not found" : emp.DisplayName;
        }
        // With 3 rows of which 2 are filled, 2 > 3 − 2, so a fourth row is added, leaving two
        // blank. Each call adds at most one row, and the add fires resubscribe.
        if (WorkItems.Count(a => a.EmployeeId != 0) > WorkItems.Count - const_trailing_no_empty_lines) addWorkLine();
        SaveWorkCommand.RaiseCanExecuteChanged();
    }
}
