/*
 * Records the deletion of a punnet type under a Guid, keeping the removed PunnetType, and wraps
 * itself in an envelope with organisation, user and station.
 */
using System;
using Yummy.List;
using Yummy.Types;

namespace Yummy.Packing;

public class PunnetTypeDeletedOperation(Guid id, PunnetType deletedPunnetType) : IYummyOperation
{
    private readonly Guid id = id;

    public Guid Id => id;

    public PunnetType DeletedPunnetType { get; } = deletedPunnetType;

    public IEnvelope Envelop(string orgCode, string username, string stationName)
        => Envelope<PunnetTypeDeletedOperation>.Create(this, orgCode, username, stationName);
}
