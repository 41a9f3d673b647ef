/*
 * Records one work period created for several employees at once, listed in EmployeeIds, with
 * offset-aware start and finish times; EventStream defaults to 30, and Envelop wraps it with
 * caller details.
 */
using Yummy.Types;
using System;
using System.Collections.Generic;

namespace Yummy.Work.Timesheet;

public record WorkerTimesCreatedEvent(Guid Id, int SessionId, int ActivityId, int LocationId, DateTimeOffset StartedAt, DateTimeOffset FinishedAt, double LunchTime, bool IsPieceWork, IEnumerable<int> EmployeeIds, int EventStream = 30) : IYummyEvent
{
    public IEnvelope Envelop(string orgCode, string username, string stationName)
    {
        return Envelope<WorkerTimesCreatedEvent>.Create(this, orgCode, username, stationName);
    }
}
