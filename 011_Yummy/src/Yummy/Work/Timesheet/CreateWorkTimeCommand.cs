/*
 * A request to record one employee's work period; Envelop wraps it with organisation, user and
 * station, and Accept copies its fields into a WorkTimeCreatedEvent.
 */
using Yummy.Types;
using System;

namespace Yummy.Work.Timesheet;

public record CreateWorkTimeCommand(Guid Id, int EmployeeId, int ActivityId, int LocationId, DateTime StartedAt, DateTime FinishedAt, double LunchTime, bool IsPieceWork, Guid SessionGuid) : IYummyCommand
{
    public IEnvelope Envelop(string orgCode, string username, string stationName)
    {
        return Envelope<CreateWorkTimeCommand>.Create(this, orgCode, username, stationName);
    }
    
    public WorkTimeCreatedEvent Accept()
    {
        // Stream 30 is passed explicitly, the same value as the event's default.
        return new WorkTimeCreatedEvent(Id, EmployeeId, ActivityId, LocationId, StartedAt, FinishedAt, LunchTime, IsPieceWork, SessionGuid, 30);
    }
}
