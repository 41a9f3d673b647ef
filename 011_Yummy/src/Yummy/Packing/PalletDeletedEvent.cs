/*
 * Records that a pallet was removed, with a free-text reason.
 */
using System;
using Yummy.Types;

namespace Yummy.Packing
{
    public class PalletDeletedEvent : IYummyEvent
    {
        readonly Guid id;
        readonly Guid palletGuid;
        readonly string reason;

        public PalletDeletedEvent(Guid id, Guid palletGuid, string reason)
        {
            this.id = id;
            this.palletGuid = palletGuid;
            this.reason = reason; 
        }

        public IEnvelope Envelop(string orgCode, string username, string stationName)
        {
            // The pallet guid, not the event id, goes to Envelope.Create, as in PalletFixedEvent
            // and PalletPackedEvent.
            return Envelope<PalletDeletedEvent>.Create(this, orgCode, username, stationName, palletGuid);
        }

        /// <summary>
        /// Stream 60, whereas the fixed and packed pallet events use 50.
        /// </summary>
        public int EventStream => 60;
        public Guid Id => id;
        public Guid PalletGuid => palletGuid;
        public string Reason => reason;
    }
}
