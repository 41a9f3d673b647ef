/*
 * Announces that a punnet type was added with its per-punnet pay rate.
 * CreatePunnetTypeCommand.Accept builds it with the command's id, so both pass the same id to
 * Envelope.Create.
 */
using System;
using Yummy.List;
using Yummy.Types;

namespace Yummy.Packing
{
    public class PunnetTypeCreatedEvent : IYummyEvent
    {
        readonly Guid id;
        readonly PunnetType punnetType;
        readonly decimal punnetPayRate;

        public int EventStream { get; private set; }

        public Guid Id => id;
        public PunnetType PunnetType => punnetType;
        /// <summary>
        /// A single decimal here, not a dated PunnetPayRate, so this event carries no effective
        /// date for the rate.
        /// </summary>
        public decimal PunnetPayRate => punnetPayRate;


        public PunnetTypeCreatedEvent(Guid id, PunnetType punnetType, decimal punnetPayRate, int eventStream = 50)
        {
            this.id = id;
            this.punnetType = punnetType;
            this.punnetPayRate =  punnetPayRate;

            this.EventStream = 50;
        }

        public IEnvelope Envelop(string orgCode, string username, string stationName)
        {
            return Envelope<PunnetTypeCreatedEvent>.Create(this, orgCode, username, stationName, id);
        }
    }
}
