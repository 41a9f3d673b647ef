/*
 * Announces that a punnet type was removed, carrying the whole PunnetType value rather than just
 * an id.
 */
using System;
using Yummy.List;
using Yummy.Types;

namespace Yummy.Packing
{
    public class PunnetTypeDeletedEvent : IYummyEvent
    {
        readonly Guid id;
        readonly PunnetType punnetType;

        public int EventStream { get; private set; }

        public Guid Id => id;
        public PunnetType PunnetType => punnetType;


        public PunnetTypeDeletedEvent(Guid id, PunnetType punnetType, int eventStream = 50)
        {
            this.id = id;
            this.punnetType = punnetType;

            this.EventStream = 50;
        }

        public IEnvelope Envelop(string orgCode, string username, string stationName)
        {
            // The event id is passed last. DeletePunnetTypeCommand.Accept copies it from the
            // command.
            return Envelope<PunnetTypeDeletedEvent>.Create(this, orgCode, username, stationName, id);
        }
    }
}
