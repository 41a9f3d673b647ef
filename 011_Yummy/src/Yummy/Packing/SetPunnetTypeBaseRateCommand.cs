/*
 * Immutable command setting a punnet type's base rate from an effective date; its envelope carries
 * the command's Id.
 */
using System;
using Yummy.Types;

namespace Yummy.Packing;


public record SetPunnetTypeBaseRateCommand(Guid Id, int PunnetTypeId, decimal Rate, DateTime EffectiveDate) : IYummyCommand
{
    public IEnvelope Envelop(string orgCode, string username, string stationName)
         => Envelope<SetPunnetTypeBaseRateCommand>.Create(this, orgCode, username, stationName, Id);
}
