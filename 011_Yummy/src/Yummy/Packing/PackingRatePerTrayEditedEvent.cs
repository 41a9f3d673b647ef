/*
 * Announces a changed per-tray packing rate for one punnet type. The rate is nullable and is
 * carried exactly as the command gave it.
 */
using System;
using Yummy.List;
using Yummy.Types;

namespace Yummy.Packing
{

    public class PackingRatePerTrayEditedEvent : IYummyEvent
    {
        readonly Guid id;
        readonly PunnetType punnetType;
        readonly decimal? newRate;

        public Guid Id => id;
        public PunnetType PunnetType => punnetType;
        public decimal? NewRate => newRate;
        public int EventStream { get; private set; }

        public PackingRatePerTrayEditedEvent(Guid id, PunnetType punnetType, decimal? newRate, int eventStream = 90)
        {
            this.id = id;
            this.punnetType = punnetType;
            this.newRate = newRate;
            EventStream = 90;
        }

        public IEnvelope Envelop(string orgCode, string username, string stationName)
        {
            // The event id is passed last. When the event comes from
            // EditPackingRatePerTrayCommand.Accept, that id equals the command's id.
            return Envelope<PackingRatePerTrayEditedEvent>.Create(this, orgCode, username, stationName, id);
        }
    }

}
