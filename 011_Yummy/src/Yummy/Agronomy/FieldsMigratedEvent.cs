/*
 * Announces that a group of fields, given as integers, was migrated for a year. The event goes on
 * the list-engine stream, and Envelop passes null as its last argument.
 */
using System;
using System.Collections.Generic;
using Yummy.Types;

namespace Yummy.Agronomy
{
    public class FieldsMigratedEvent : IYummyEvent
    {
        private readonly Guid id;

        private readonly int year;
        public List<int> Fields;

        private readonly List<int> fields;

        public FieldsMigratedEvent(Guid id, int year, List<int> fields)
        {
            this.id = id;
            this.year = year;
            this.fields = fields;
            // Both the public Fields and the private fields hold the caller's list reference, so
            // later changes to that list show through the event.
            this.Fields = fields;
        }

        public int EventStream => (int)EventStreamEnum.ListEngine;

        public Guid Id => this.id;

        public int Year => this.year;

        public IEnvelope Envelop(string orgCode, string username, string stationName)
        {
            IEnvelope eventEnvelope = Envelope<FieldsMigratedEvent>.Create(this, orgCode, username, stationName, null);

            return eventEnvelope;
        }
    }
}
