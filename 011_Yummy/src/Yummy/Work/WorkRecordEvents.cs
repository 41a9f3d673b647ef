/*
 * Defines two immutable events for timesheet records, both on event stream 30 and each able to
 * wrap itself in an envelope with org, user and station. The changed event carries the record's
 * new start and finish, lunch time, activity and optional location, while the deleted event
 * carries only the record id. State sits in readonly fields set once by the constructor and read
 * through getter properties.
 */
namespace Yummy.Work;

using System;

using Yummy.Types;

public class WorkRecordChangedEvent : IYummyEvent
{
    private readonly Guid id;
    private readonly int timesheetRecordId;
    /// <summary>
    /// Start and finish are nullable, so a change may carry neither time.
    /// </summary>
    private readonly DateTime? startTime;
    private readonly DateTime? finishTime;
    private readonly float lunchTime;
    private readonly int activityId;
    /// <summary>
    /// Location is optional, while activity always has a value.
    /// </summary>
    private readonly int? locationId;

    public WorkRecordChangedEvent(
        Guid id,
        int timesheetRecordId,
        DateTime? startTime,
        DateTime? finishTime,
        float lunchTime,
        int activityId,
        int? locationId)
    {
        this.id = id;
        this.timesheetRecordId = timesheetRecordId;
        this.startTime = startTime;
        this.finishTime = finishTime;
        this.lunchTime = lunchTime;
        this.activityId = activityId;
        this.locationId = locationId;
    }

    public IEnvelope Envelop(string orgCode, string username, string stationName)
    {
        return Envelope<WorkRecordChangedEvent>.Create(this, orgCode, username, stationName);
    }

    public int EventStream => 30;

    public Guid Id => id;

    public int TimesheetRecordId => timesheetRecordId;

    public DateTime? StartTime => startTime;

    public DateTime? FinishTime => finishTime;

    public float LunchTime => lunchTime;

    public int ActivityId => activityId;

    public int? LocationId => locationId;
}

/// <summary>
/// Identifies the deleted record by TimesheetRecordId alone.
/// </summary>
public class WorkRecordDeletedEvent : IYummyEvent
{
    private readonly Guid id;
    private readonly int timesheetRecordId;

    public WorkRecordDeletedEvent(Guid id, int timesheetRecordId)
    {
        this.id = id;
        this.timesheetRecordId = timesheetRecordId;
    }

    public IEnvelope Envelop(string orgCode, string username, string stationName)
    {
        return Envelope<WorkRecordDeletedEvent>.Create(this, orgCode, username, stationName);
    }

    public int EventStream => 30;

    public Guid Id => id;

    public int TimesheetRecordId => timesheetRecordId;
}
