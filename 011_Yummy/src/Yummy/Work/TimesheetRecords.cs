namespace Yummy.Work;

/// <summary>
/// One clock event as recorded at a station: an employee clocking on to (or off from) an
/// activity, stored as it came in.
/// </summary>
public class RawTimesheetRecord
{
    public int TimeSheetId { get; set; }
    public int SequenceId { get; set; }
    public int EmployeeId { get; set; }
    public DateTimeOffset Timestamp { get; set; }
    public string StationName { get; set; }
    public int ActivityId { get; set; }
    public float? LunchTime { get; set; }
    public bool IsPiecemeal { get; set; }
    public int? LocationId { get; set; }
}

/// <summary>
/// A worked period made from clock events: on and off times, lunch in hours, the activity and
/// place.
/// </summary>
public record TimesheetRecord(
    int TimesheetRecordId,
    int EmployeeId,
    DateTime WorkDate,
    DateTimeOffset StartTime,
    DateTimeOffset? FinishTime,
    float LunchTime,
    int ActivityId,
    int? LocationId,
    string StationName,
    bool IsPiecemeal,
    bool Deleted = false);

/// <summary>
/// Work done on a day: hours and the units recorded (name, measure, quantity and rate), for an
/// employee, activity, place and division; the parts a report does not split by may be empty.
/// </summary>
public record WorkDetails(
    DateTime WorkDate,
    string? DivisionCode,
    int? LocationId,
    int ActivityId,
    int EmployeeId,
    decimal Hours,
    (string UnitName, string UnitMeasure, decimal Quantity, decimal? Rate)[] Units)
{
    /// <summary>
    /// Rows that differ only by location become one row without a location.
    /// </summary>
    public static IEnumerable<WorkDetails> CollapseLocation(IEnumerable<WorkDetails> details) =>
        Collapse(details, a => a with { LocationId = null });

    /// <summary>
    /// Rows that differ only by activity become one row without an activity.
    /// </summary>
    public static IEnumerable<WorkDetails> CollapseActivity(IEnumerable<WorkDetails> details) =>
        Collapse(details, a => a with { ActivityId = 0 });

    /// <summary>
    /// Hours add up, and so do the quantities of units with the same name, measure and rate.
    /// </summary>
    private static IEnumerable<WorkDetails> Collapse(IEnumerable<WorkDetails> details, Func<WorkDetails, WorkDetails> key) =>
        details
            .Select(key)
            .GroupBy(a => (a.WorkDate, a.DivisionCode, a.LocationId, a.ActivityId, a.EmployeeId))
            .Select(g => g.First() with
            {
                Hours = g.Sum(a => a.Hours),
                Units = g.SelectMany(a => a.Units)
                    .GroupBy(u => (u.UnitName, u.UnitMeasure, u.Rate))
                    .Select(u => (u.Key.UnitName, u.Key.UnitMeasure, u.Sum(x => x.Quantity), u.Key.Rate))
                    .ToArray(),
            })
            .ToList();
}
