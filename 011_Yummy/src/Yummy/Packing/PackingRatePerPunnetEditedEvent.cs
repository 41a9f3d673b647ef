/*
 * Announces that a per-punnet pay rate was edited, carrying the full PunnetPayRate with its
 * effective date and both amounts.
 */
using System;
using Yummy.Types;

namespace Yummy.Packing
{

    public class PackingRatePerPunnetEditedEvent : IYummyEvent
    {
        readonly Guid id;
        readonly PunnetPayRate rate;

        public Guid Id => id;
        public PunnetPayRate  Rate => rate;
        public int EventStream { get; private set; }

        public PackingRatePerPunnetEditedEvent(Guid id, PunnetPayRate payRate, int eventStream = 90)
        {
            this.id = id;
            this.rate = payRate;
            EventStream = 90;
        }

        public IEnvelope Envelop(string orgCode, string username, string stationName)
        {
            // The event id is passed last. EditPackingRatePerPunnetCommand.Accept sets that id to
            // the command's own id.
            return Envelope<PackingRatePerPunnetEditedEvent>.Create(this, orgCode, username, stationName, id);
        }
    }

}
