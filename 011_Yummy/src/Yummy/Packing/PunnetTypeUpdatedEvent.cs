/*
 * Event holding a punnet type before and after an update. EventStream is 50 in every instance the
 * shown code creates. Envelop passes the event's own id to Envelope.Create, together with
 * organisation code, user and station name.
 */
using System;
using Yummy.List;
using Yummy.Types;

namespace Yummy.Packing;

public class PunnetTypeUpdatedEvent : IYummyEvent
{
    private readonly Guid id;
    private readonly PunnetType oldPunnetType;
    private readonly PunnetType newPunnetType;

    public Guid Id => id;

    public int EventStream { get; private set; } = 50;

    public PunnetType OldPunnetType => oldPunnetType;
    public PunnetType NewPunnetType => newPunnetType;

    public PunnetTypeUpdatedEvent(Guid id, PunnetType oldPunnetType, PunnetType newPunnetType, int eventStream = 50)
    {
        this.id = id;
        this.oldPunnetType = oldPunnetType;
        this.newPunnetType = newPunnetType;
        EventStream = 50;
    }

    public IEnvelope Envelop(string orgCode, string username, string stationName)
        => Envelope<PunnetTypeUpdatedEvent>.Create(this, orgCode, username, stationName, id);
}
