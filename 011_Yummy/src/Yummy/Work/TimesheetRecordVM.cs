/*
 * Wraps one stored timesheet record for editing on screen, with names looked up from the employee,
 * contractor, activity and location lists by FromRecords. Edits change only this view model's own
 * fields, and Save turns the current values into a WorkRecordChangedEvent for the caller to send.
 * Setting IsEditing to true takes a snapshot that CancelEdit puts back, and a successful Save
 * moves that snapshot forward. Delete, BeginRestore and the two restore outcomes drive the Deleted
 * and CanRestore flags around the delete and restore messages.
 */
namespace Yummy.Work;

using System;
using System.Collections.Generic;
using System.Linq;

using Yummy.Contractors;
using Yummy.Employees;
using Yummy.List;
using Yummy.Types;

/// <summary>
/// A timesheet record on screen, named from the employee, contractor, activity and location lists.
/// Its times, lunch, activity and location can be edited: Save hands back the change as an event,
/// CancelEdit puts back the values from when editing began. Delete and restore hand back the
/// event or command to send.
/// </summary>
public class TimesheetRecordVM : BindableBase, ITimesheetRecord
{
    private readonly TimesheetRecord record;
    private DateTime? startTime;
    private DateTime? finishTime;
    private float lunchTime;
    private TimesheetActivity? activity;
    private Location? location;
    private bool isEditing;
    private bool deleted;
    private bool restoring;
    /// <summary>
    /// The values captured when editing begins or after a successful Save; CancelEdit restores all
    /// five at once.
    /// </summary>
    private (DateTime? start, DateTime? finish, float lunch, TimesheetActivity? activity, Location? location) beforeEdit;

    private TimesheetRecordVM(TimesheetRecord record, EmployeeSummary? employee, Contractor? contractor, TimesheetActivity? activity, Location? location)
    {
        this.record = record;
        startTime = record.StartTime.DateTime;
        finishTime = record.FinishTime?.DateTime;
        lunchTime = record.LunchTime;
        this.activity = activity;
        this.location = location;
        deleted = record.Deleted;
        EmployeeName = employee?.DisplayName;
        // The contractor id comes from the employee summary, so it is set even when the contractor
        // is missing from the list and ContractorName is null.
        ContractorId = employee?.ContractorId;
        ContractorName = contractor?.ContractorName;
    }

    /// <summary>
    /// One view model a record; an id missing from its list leaves that name empty.
    /// </summary>
    public static IEnumerable<TimesheetRecordVM> FromRecords(
        IEnumerable<TimesheetRecord> records,
        IEnumerable<EmployeeSummary> employees,
        IEnumerable<Contractor> contractors,
        IEnumerable<TimesheetActivity> activities,
        IEnumerable<Location> locations)
    {
        // Where an id repeats, the first entry in its list is kept, so ToDictionary never throws
        // on a duplicate key.
        var emps = employees.GroupBy(a => a.EmployeeId).ToDictionary(a => a.Key, a => a.First());
        var cons = contractors.GroupBy(a => a.Id).ToDictionary(a => a.Key, a => a.First());
        var acts = activities.GroupBy(a => a.Id).ToDictionary(a => a.Key, a => a.First());
        var locs = locations.GroupBy(a => a.Id).ToDictionary(a => a.Key, a => a.First());
        return records.Select(r =>
        {
            emps.TryGetValue(r.EmployeeId, out var emp);
            Contractor? con = null;
            // A contractor is found only through a found employee, so a record whose employee is
            // missing gets neither name.
            if (emp != null) cons.TryGetValue(emp.ContractorId, out con);
            acts.TryGetValue(r.ActivityId, out var act);
            Location? loc = null;
            if (r.LocationId.HasValue) locs.TryGetValue(r.LocationId.Value, out loc);
            return new TimesheetRecordVM(r, emp, con, act, loc);
        }).ToList();
    }

    public int TimesheetConsolidatedId => record.TimesheetRecordId;
    public int EmployeeId => record.EmployeeId;
    public string? EmployeeName { get; }
    public int? ContractorId { get; }
    public string? ContractorName { get; }
    public string Station => record.StationName;
    public DateTime WorkDate => record.WorkDate;
    public bool IsPiecework => record.IsPiecemeal;
    /// <summary>
    /// Also true when there is no activity; unlike IsPiecework, this follows the edited activity
    /// rather than the stored record.
    /// </summary>
    public bool IsHourly => activity?.IsPiecemeal != true;

    /// <summary>
    /// A time typed as a time of day keeps the record's date.
    /// </summary>
    public DateTime? StartTime
    {
        get => startTime;
        set { startTime = onDate(value, startTime); raise(); }
    }

    public DateTime? FinishTime
    {
        get => finishTime;
        // A record's first finish lands on the start's date: a start on day 3 at 07:00 and a
        // finish typed as 15:30 give day 3 at 15:30.
        set { finishTime = onDate(value, finishTime ?? startTime); raise(); }
    }

    public float LunchTime
    {
        get => lunchTime;
        set { lunchTime = value; raise(); }
    }

    public TimesheetActivity? Activity
    {
        get => activity;
        set { activity = value; OnPropertyChanged(nameof(Activity)); OnPropertyChanged(nameof(ActivityName)); OnPropertyChanged(nameof(IsHourly)); }
    }

    public string? ActivityName => activity?.Description;

    public Location? Location
    {
        get => location;
        set { location = value; OnPropertyChanged(nameof(Location)); OnPropertyChanged(nameof(LocationName)); }
    }

    public string? LocationName => location?.Name;

    /// <summary>
    /// Hours between start and finish; none while there is no finish.
    /// </summary>
    public double HoursClocked => startTime.HasValue && finishTime.HasValue ? (finishTime.Value - startTime.Value).TotalHours : 0;

    /// <summary>
    /// Lunch is in hours: 08:00 to 17:00 with 0.5 lunch gives 9 - 0.5 = 8.5.
    /// </summary>
    public double HoursWorked => finishTime.HasValue ? HoursClocked - lunchTime : 0;

    public bool IsEditing
    {
        get => isEditing;
        set
        {
            // Only the change from not editing to editing takes a snapshot, so setting true again
            // keeps the first one.
            if (value && !isEditing)
            {
                beforeEdit = (startTime, finishTime, lunchTime, activity, location);
            }
            isEditing = value;
            OnPropertyChanged(nameof(IsEditing));
        }
    }

    public bool Deleted
    {
        get => deleted;
        private set { deleted = value; OnPropertyChanged(nameof(Deleted)); OnPropertyChanged(nameof(CanRestore)); }
    }

    public bool CanRestore => deleted && !restoring;

    public void SetLunch(float lunchTime)
    {
        LunchTime = lunchTime;
    }

    /// <summary>
    /// Fails, changing nothing, without a start or with a finish that is not after it, or with
    /// negative lunch.
    /// </summary>
    public (bool success, WorkRecordChangedEvent? evt) Save()
    {
        // On failure nothing is changed, so the values can be corrected and saved again; a record
        // with no finish still saves.
        if (!startTime.HasValue || (finishTime.HasValue && finishTime.Value <= startTime.Value) || lunchTime < 0)
        {
            return (false, null);
        }
        // With no activity chosen, the record's stored activity id is sent; with no location, the
        // location id is null.
        var evt = new WorkRecordChangedEvent(Guid.NewGuid(), TimesheetConsolidatedId, startTime, finishTime, lunchTime, activity?.Id ?? record.ActivityId, location?.Id);
        // Save does not end editing; moving the snapshot makes a later CancelEdit return to the
        // saved values.
        beforeEdit = (startTime, finishTime, lunchTime, activity, location);
        return (true, evt);
    }

    public void CancelEdit()
    {
        (startTime, finishTime, lunchTime, activity, location) = beforeEdit;
        // All the time, lunch and derived hours properties are raised, since any of the restored
        // fields may differ.
        raise();
        OnPropertyChanged(nameof(Activity));
        OnPropertyChanged(nameof(ActivityName));
        OnPropertyChanged(nameof(Location));
        OnPropertyChanged(nameof(LocationName));
    }

    public WorkRecordDeletedEvent Delete()
    {
        // Deleted is set at once, before any answer to the event, and its setter also raises
        // CanRestore.
        Deleted = true;
        return new WorkRecordDeletedEvent(Guid.NewGuid(), TimesheetConsolidatedId);
    }

    /// <summary>
    /// Marks the restore in flight, so CanRestore is false until it succeeds or fails.
    /// </summary>
    public RestoreWorkRecordCommand BeginRestore()
    {
        restoring = true;
        OnPropertyChanged(nameof(CanRestore));
        return new RestoreWorkRecordCommand(Guid.NewGuid(), TimesheetConsolidatedId);
    }

    public void RestoreSucceeded(WorkRecordRestoredEvent evt)
    {
        // Restoring is cleared first, so that when the Deleted setter raises CanRestore, it reads
        // false with both flags cleared.
        restoring = false;
        Deleted = false;
    }

    public void RestoreFailed()
    {
        restoring = false;
        // Deleted stays true, so CanRestore becomes true again and the restore can be retried.
        OnPropertyChanged(nameof(CanRestore));
    }

    private static DateTime? onDate(DateTime? value, DateTime? current)
    {
        // A missing value, or no current time to take a date from, passes the value through with
        // its own date.
        if (!value.HasValue || !current.HasValue) return value;
        return current.Value.Date + value.Value.TimeOfDay;
    }

    /// <summary>
    /// HoursClocked and HoursWorked are computed, so they are raised along with the fields they
    /// depend on.
    /// </summary>
    private void raise()
    {
        OnPropertyChanged(nameof(StartTime));
        OnPropertyChanged(nameof(FinishTime));
        OnPropertyChanged(nameof(LunchTime));
        OnPropertyChanged(nameof(HoursClocked));
        OnPropertyChanged(nameof(HoursWorked));
    }
}
