/*
 * Records that one employee's work period was created; EventStream defaults to 30, and Envelop
 * wraps this record with organisation, user and station details.
 */
using Yummy.Types;
using System;

namespace Yummy.Work.Timesheet;

public record WorkTimeCreatedEvent(Guid Id, int EmployeeId, int ActivityId, int LocationId, DateTime StartedAt, DateTime FinishedAt, double LunchTime, bool IsPieceWork, Guid SessionGuid, int EventStream = 30) : IYummyEvent
{
    public IEnvelope Envelop(string orgCode, string username, string stationName)
    {
        return Envelope<WorkTimeCreatedEvent>.Create(this, orgCode, username, stationName);
    }
}
