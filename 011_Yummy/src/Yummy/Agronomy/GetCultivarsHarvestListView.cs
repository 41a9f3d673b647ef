/*
 * Defines added, deleted and edited events for cultivars, each carrying the cultivar data on the
 * list-engine stream; the edit keeps the old and new versions. Unlike the field events, all three
 * pass their own id as the envelope's last argument.
 */
using System;
using Yummy.List;
using Yummy.Types;

namespace Yummy.Agronomy
{
    public class CultivarAddedEvent : IYummyEvent
    {
        private readonly Guid id;

        private readonly Cultivar cultivar;

        public CultivarAddedEvent(Guid id, Cultivar cultivar, int eventStream = (int)EventStreamEnum.ListEngine)
        {
            this.id = id;
            this.cultivar = cultivar;
            // EventStream is assigned only here because its setter is private, so every instance
            // reports the list-engine stream.
            this.EventStream = (int)EventStreamEnum.ListEngine;
        }

        public int EventStream { get; private set; }

        public Guid Id => this.id;

        public Cultivar Cultivar => this.cultivar;

        public IEnvelope Envelop(string orgCode, string username, string stationName)
        {
            // Supplies the event id as the last envelope argument, where the field events supply
            // null.
            return Envelope<CultivarAddedEvent>.Create(this, orgCode, username, stationName, this.id);
        }
    }

    public class CultivarDeletedEvent : IYummyEvent
    {
        private readonly Guid id;

        private readonly Cultivar cultivar;

        public int EventStream { get; private set; }

        public CultivarDeletedEvent(Guid id, Cultivar cultivar, int eventStream = (int)EventStreamEnum.ListEngine)
        {
            this.id = id;
            this.cultivar = cultivar;
            // As in the added event, the stream is set once in the constructor and does not change
            // afterwards.
            this.EventStream = (int)EventStreamEnum.ListEngine;
        }

        public Guid Id => this.id;

        public Cultivar Cultivar => this.cultivar;

        public IEnvelope Envelop(string orgCode, string username, string stationName)
        {
            return Envelope<CultivarDeletedEvent>.Create(this, orgCode, username, stationName, this.id);
        }
    }

    public class CultivarEditedEvent : IYummyEvent
    {
        private readonly Guid id;

        private readonly Cultivar oldCultivar;

        private readonly Cultivar newCultivar;

        public int EventStream { get; private set; }

        public CultivarEditedEvent(Guid id, Cultivar oldCultivar, Cultivar newCultivar, int eventStream = (int)EventStreamEnum.ListEngine)
        {
            this.id = id;
            this.oldCultivar = oldCultivar;
            this.newCultivar = newCultivar;
            // Stores both versions so a consumer can tell what changed. The stream is fixed in the
            // same way as in the other cultivar events.
            this.EventStream = (int)EventStreamEnum.ListEngine;
        }

        public Guid Id => this.id;

        public Cultivar OldCultivar => this.oldCultivar;

        public Cultivar NewCultivar => this.newCultivar;

        public IEnvelope Envelop(string orgCode, string username, string stationName)
        {
            return Envelope<CultivarEditedEvent>.Create(this, orgCode, username, stationName, this.id);
        }
    }
}
