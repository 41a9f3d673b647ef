/*
 * Command carrying a punnet type's old and new versions. Accept converts it into a
 * PunnetTypeUpdatedEvent with the same id on stream 50. Envelop wraps the command itself under
 * that same id.
 */
using System;
using Yummy.List;
using Yummy.Types;

namespace Yummy.Packing;


public class UpdatePunnetTypeInfoCommand(Guid id, PunnetType oldPunnetType, PunnetType newPunnetType) : IYummyCommand
{
    private readonly Guid id = id;
    private readonly PunnetType oldPunnetType = oldPunnetType;
    private readonly PunnetType newPunnetType = newPunnetType;

    public Guid Id => id;

    public PunnetType OldPunnetType => oldPunnetType;

    public PunnetType NewPunnetType => newPunnetType;

    public PunnetTypeUpdatedEvent Accept()
    {
        return new PunnetTypeUpdatedEvent(id, oldPunnetType, newPunnetType, 50);
    }
    
    public IEnvelope Envelop(string orgCode, string username, string stationName)
        => Envelope<UpdatePunnetTypeInfoCommand>.Create(this, orgCode, username, stationName, id);
}
