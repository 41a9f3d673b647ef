/*
 * Records changed punnet type details under a Guid, keeping the updated PunnetType, and wraps
 * itself in an envelope with organisation, user and station.
 */
using System;
using Yummy.List;
using Yummy.Types;

namespace Yummy.Packing;

public class PunnetTypeInfoUpdatedOperation(Guid id, PunnetType updatedInfo) : IYummyOperation
{
    private readonly Guid id = id;

    public Guid Id => id;

    public PunnetType UpdatedInfo { get; } = updatedInfo;

    public IEnvelope Envelop(string orgCode, string username, string stationName)
        => Envelope<PunnetTypeInfoUpdatedOperation>.Create(this, orgCode, username, stationName);
}
