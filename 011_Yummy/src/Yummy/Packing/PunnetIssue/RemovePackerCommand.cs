/*
 * Command to remove a packer from a location on a work date. Accept builds the matching
 * PackerRemovedEvent with that event's default EventStream, and Envelop wraps the command.
 */
using Yummy.Types;

namespace Yummy.Packing.PunnetIssue;

public record RemovePackerCommand(Guid Id, int EmployeeId, int LocationId, DateTime WorkDate) : IYummyCommand
{
    public PackerRemovedEvent Accept() => new PackerRemovedEvent(Id, EmployeeId, LocationId, WorkDate);

    public IEnvelope Envelop(string orgCode, string username, string stationName) =>
        Envelope<RemovePackerCommand>.Create(this, orgCode, username, stationName);
}
