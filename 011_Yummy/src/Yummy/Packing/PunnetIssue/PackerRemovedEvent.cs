/*
 * Positional record saying a packer was removed from a location for one work date. Envelop wraps
 * it with org, user and station details.
 */
using Yummy.Types;

namespace Yummy.Packing.PunnetIssue;

public record PackerRemovedEvent(Guid Id, int EmployeeId, int LocationId, DateTime WorkDate,
                                 int EventStream = 90) : IYummyEvent
{
    public IEnvelope Envelop(string orgCode, string username, string stationName) =>
        Envelope<PackerRemovedEvent>.Create(this, orgCode, username, stationName);
}
