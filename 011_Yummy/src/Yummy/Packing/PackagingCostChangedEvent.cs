/*
 * Records an outer and an inner packaging cost for one punnet type, with the date they take
 * effect. The fields line up with the PackagingCost constructor, whose lookups choose the latest
 * entry on or before a given date.
 */
using System;
using Yummy.Types;

namespace Yummy.Packing
{
    public class PackagingCostChangedEvent : IYummyEvent
    {
        readonly Guid id;
        readonly DateTime effectiveDate;
        readonly int punnetTypeId;
        readonly decimal costPerOuter;
        readonly decimal costPerInner;

        public PackagingCostChangedEvent(Guid id, DateTime effectiveDate, int punnetTypeId, decimal costPerOuter, decimal costPerInner)
        {
            this.id = id;
            this.effectiveDate = effectiveDate;
            this.punnetTypeId = punnetTypeId;
            this.costPerOuter = costPerOuter;
            this.costPerInner = costPerInner;
        }

        public IEnvelope Envelop(string orgCode, string username, string stationName)
        {
            // Unlike the pallet and punnet-type events, this one passes nothing to Envelope.Create
            // after the station name.
            return Envelope<PackagingCostChangedEvent>.Create(this, orgCode, username, stationName);
        }

        public int EventStream => 101;
        
        public Guid Id => id;

        public DateTime EffectiveDate => effectiveDate;

        public int PunnetTypeId => punnetTypeId;

        public decimal CostPerOuter => costPerOuter;

        public decimal CostPerInner => costPerInner;
    }
}
