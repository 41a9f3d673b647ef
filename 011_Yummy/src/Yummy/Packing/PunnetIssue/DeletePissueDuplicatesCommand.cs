/*
 * A command to delete duplicate records for one employee, location and work date. Accepting it
 * yields a PissueDuplicatesDeletedEvent that carries the same values.
 */
using System;
using Yummy.Types;

namespace Yummy.Packing.PunnetIssue;

public record DeletePissueDuplicatesCommand(Guid Id, int EmployeeId, int LocationId, DateTime WorkDate)
    : IYummyCommand
{
    public PissueDuplicatesDeletedEvent Accept() => new(Id, EmployeeId, LocationId, WorkDate);

    public IEnvelope Envelop(string orgCode, string username, string stationName) =>
        Envelope<DeletePissueDuplicatesCommand>.Create(this, orgCode, username, stationName, null);
}
