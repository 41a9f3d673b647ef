/*
 * Command whose Accept yields a PackerQuitEvent with the same fields, leaving that event at its
 * default EventStream. Envelop wraps the command itself.
 */
using Yummy.Types;

namespace Yummy.Packing.PunnetIssue;

public record QuitPackerCommand(Guid Id, int EmployeeId, int LocationId, DateTime QuitDate, 
                                PunnetCountRecord[] Stock) : IYummyCommand
{
    /// <summary>
    /// Stock is passed by reference, so the command and the event share one array.
    /// </summary>
    public PackerQuitEvent Accept() => new PackerQuitEvent(Id, EmployeeId, LocationId, QuitDate, Stock);

    public IEnvelope Envelop(string orgCode, string username, string stationName) =>
        Envelope<QuitPackerCommand>.Create(this, orgCode, username, stationName);
}
