/*
 * Announces that a field was added, holding its id and the field object. The stream is fixed to
 * the list-engine value, and Envelop passes null rather than the id as its last argument.
 */
using System;
using Yummy.Types;

namespace Yummy.Agronomy
{
    public class FieldAddedEvent : IYummyEvent
    {
        private readonly Guid id;

        private readonly Field field;

        public FieldAddedEvent(Guid id, Field field)
        {
            this.id = id;
            this.field = field;
        }

        public int EventStream => (int)EventStreamEnum.ListEngine;

        public Guid Id => this.id;

        public Field Field => this.field;

        public IEnvelope Envelop(string orgCode, string username, string stationName)
        {
            return Envelope<FieldAddedEvent>.Create(this, orgCode, username, stationName, null);
        }
    }
}
