/*
 * Carries one timesheet submission, covering an activity, a start and finish time, lunch time, a
 * set of employees and an optional location, first as a command and then as the event the command
 * produces. Accept copies every field of the command unchanged into a new event with the same id,
 * so the two can be matched up. Both classes report event stream 30, and each wraps itself in an
 * envelope with the organisation code, user name and station name passed in.
 */
using Yummy.Types;

namespace Yummy.Work.Timesheet;

public class SubmitTimesheetRecordsCommand : IYummyCommand
{
    readonly Guid id;

    readonly int activityId;

    readonly DateTimeOffset startedAt;

    readonly DateTimeOffset finishedAt;

    readonly double lunchTime;

    /// <summary>
    /// Only the reference is kept, and Accept hands the same sequence to the event, so a lazily
    /// built sequence is enumerated again each time it is read.
    /// </summary>
    readonly IEnumerable<int> employeeIds;

    /// <summary>
    /// Optional in the constructor and null when no location is given.
    /// </summary>
    readonly int? locationId;

    public SubmitTimesheetRecordsCommand(
        Guid id,
        int activityId,
        DateTimeOffset startedAt,
        DateTimeOffset finishedAt,
        double lunchTime,
        IEnumerable<int> employeeIds,
        int? locationId = null)
    {
        this.id = id;
        this.activityId = activityId;
        this.startedAt = startedAt;
        this.finishedAt = finishedAt;
        this.lunchTime = lunchTime;
        this.employeeIds = employeeIds;
        this.locationId = locationId;
    }

    /// <summary>
    /// Fixed at 30, the same value the event reports.
    /// </summary>
    public int EventStream => 30;

    public Guid Id => id;

    public int ActivityId => activityId;

    public DateTimeOffset StartedAt => startedAt;

    public DateTimeOffset FinishedAt => finishedAt;
    
    public double LunchTime => lunchTime;

    public IEnumerable<int> EmployeeIds => employeeIds;

    public int? LocationId => locationId;

    public IEnvelope Envelop(string orgCode, string username, string stationName)
    {
        // The envelope is typed with this command class, which keeps it distinct from the event's
        // envelope.
        return Envelope<SubmitTimesheetRecordsCommand>.Create(this, orgCode, username, stationName);
    }

    /// <summary>
    /// Performs no checks, so a finish time before the start time or a negative lunch time reaches
    /// the event as given.
    /// </summary>
    public TimesheetRecordsSubmittedEvent Accept()
    {
        return new TimesheetRecordsSubmittedEvent(
            id: id,
            activityId: activityId,
            startedAt: startedAt,
            finishedAt: finishedAt,
            lunchTime: lunchTime,
            employeeIds: employeeIds,
            locationId: locationId
        );
    }
}

public class TimesheetRecordsSubmittedEvent : IYummyEvent
{
    readonly Guid id;

    readonly int activityId;

    readonly DateTimeOffset startedAt;

    readonly DateTimeOffset finishedAt;

    readonly double lunchTime;

    readonly IEnumerable<int> employeeIds;

    readonly int? locationId;

    /// <summary>
    /// Unlike the command's constructor, locationId has no default here, so every caller must pass
    /// it, even when it is null.
    /// </summary>
    public TimesheetRecordsSubmittedEvent(
        Guid id,
        int activityId,
        DateTimeOffset startedAt,
        DateTimeOffset finishedAt,
        double lunchTime,
        IEnumerable<int> employeeIds,
        int? locationId
    )
    {
        this.id = id;
        this.activityId = activityId;
        this.startedAt = startedAt;
        this.finishedAt = finishedAt;
        this.lunchTime = lunchTime;
        this.employeeIds = employeeIds;
        this.locationId = locationId;
    }

    public int EventStream => 30;
    
    public Guid Id => id;

    public int ActivityId => activityId;

    public DateTimeOffset StartedAt => startedAt;

    public DateTimeOffset FinishedAt => finishedAt;
    
    public double LunchTime => lunchTime;

    public IEnumerable<int> EmployeeIds => employeeIds;

    public int? LocationId => locationId;

    public IEnvelope Envelop(string orgCode, string username, string stationName)
    {
        // Creates the envelope in the same way as the command, but typed with the event class.
        return Envelope<TimesheetRecordsSubmittedEvent>.Create(this, orgCode, username, stationName);
    }
}
