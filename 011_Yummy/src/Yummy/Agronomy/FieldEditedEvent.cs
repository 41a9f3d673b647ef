/*
 * Announces a field edit and keeps the field both as it was and as it became, so consumers can
 * compare the two. Like the add and delete events, it uses the fixed list-engine stream.
 */
using System;
using Yummy.Types;

namespace Yummy.Agronomy
{
    public class FieldEditedEvent : IYummyEvent
    {
        private readonly Guid id;

        private readonly Field oldFieldData;

        private readonly Field newFieldData;

        public FieldEditedEvent(Guid id, Field oldFieldData, Field newFieldData)
        {
            this.id = id;
            this.oldFieldData = oldFieldData;
            this.newFieldData = newFieldData;
        }

        public int EventStream => (int)EventStreamEnum.ListEngine;

        public Guid Id => this.id;

        public Field OldFieldData => this.oldFieldData;

        public Field NewFieldData => this.newFieldData;

        public IEnvelope Envelop(string orgCode, string username, string stationName)
        {
            // Passes null rather than the id as the envelope's last argument.
            return Envelope<FieldEditedEvent>.Create(this, orgCode, username, stationName, null);
        }
    }
}
