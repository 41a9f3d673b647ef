/*
 * An event recording that duplicate records were deleted for one employee, location and work date.
 * EventStream defaults to 90.
 */
using System;
using Yummy.Types;

namespace Yummy.Packing.PunnetIssue;

public record PissueDuplicatesDeletedEvent(Guid Id, int EmployeeId, int LocationId, DateTime WorkDate, int EventStream = 90) : IYummyEvent
{
    public IEnvelope Envelop(string orgCode, string username, string stationName) =>
        Envelope<PissueDuplicatesDeletedEvent>.Create(this, orgCode, username, stationName, null);
}
