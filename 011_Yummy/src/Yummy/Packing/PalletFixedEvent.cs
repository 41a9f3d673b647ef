/*
 * Records the state of a pallet after a fix: its optional sale link, its trays and a reason, plus
 * an optional packed time and pallet type.
 */
using System;
using Yummy.Types;

namespace Yummy.Packing
{
    public class PalletFixedEvent : IYummyEvent
    {
        readonly Guid id;
        readonly Guid palletGuid;
        readonly Guid? saleGuid;
        readonly PalletTray[] trays;
        readonly string reason;

        /// <summary>
        /// packedAt and palletTypeId default to null, so callers can leave them out. Null is stored
        /// as it is, and readers of the event must handle it.
        /// </summary>
        public PalletFixedEvent(Guid id, Guid palletGuid, Guid? saleGuid, PalletTray[] trays, string reason, DateTimeOffset? packedAt = null, int? palletTypeId = null)
        {
            this.id = id;
            this.palletGuid = palletGuid;
            this.saleGuid = saleGuid;
            // The array reference is stored as given and returned by Trays, so later changes to
            // the array by the caller or a reader show through the event.
            this.trays = trays;
            this.reason = reason;
            PackedAt = packedAt;
            PalletTypeId = palletTypeId;
        }

        public IEnvelope Envelop(string orgCode, string username, string stationName)
        {
            return Envelope<PalletFixedEvent>.Create(this, orgCode,  username, stationName, palletGuid);
        }

        public int EventStream => 50;
        public Guid Id => id;
        public Guid PalletGuid => palletGuid;
        public Guid? SaleGuid => saleGuid;
        public PalletTray[] Trays => trays;
        public string Reason => reason;
        public DateTimeOffset? PackedAt { get; private set; }
        public int? PalletTypeId { get; private set; }
    }
}
