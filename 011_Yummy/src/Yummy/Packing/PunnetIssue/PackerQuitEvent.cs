/*
 * Positional record for a packer leaving a location on a quit date, carrying their remaining
 * punnet stock. Envelop wraps it with org, user and station details.
 */
using Yummy.Types;

namespace Yummy.Packing.PunnetIssue;

public record PackerQuitEvent(Guid Id, int EmployeeId, int LocationId, DateTime QuitDate, 
                              PunnetCountRecord[] Stock, int EventStream = 90) : IYummyEvent
{
    public IEnvelope Envelop(string orgCode, string username, string stationName) =>
        Envelope<PackerQuitEvent>.Create(this, orgCode, username, stationName);
}
