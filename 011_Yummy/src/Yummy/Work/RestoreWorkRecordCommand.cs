namespace Yummy.Work;

using System;

using Yummy.Types;

/// <summary>
/// Brings back a deleted timesheet record; the counterpart of WorkRecordDeletedEvent.
/// </summary>
public record RestoreWorkRecordCommand(Guid Id, int TimesheetRecordId) : IYummyCommand
{
    public IEnvelope Envelop(string orgCode, string username, string stationName)
    {
        return Envelope<RestoreWorkRecordCommand>.Create(this, orgCode, username, stationName);
    }

    public WorkRecordRestoredEvent Accept()
    {
        return new WorkRecordRestoredEvent(Id, TimesheetRecordId);
    }
}

/// <summary>
/// The deleted timesheet record TimesheetRecordId is back.
/// </summary>
public record WorkRecordRestoredEvent(Guid Id, int TimesheetRecordId, int EventStream = 30) : IYummyEvent
{
    public IEnvelope Envelop(string orgCode, string username, string stationName)
    {
        return Envelope<WorkRecordRestoredEvent>.Create(this, orgCode, username, stationName);
    }
}
