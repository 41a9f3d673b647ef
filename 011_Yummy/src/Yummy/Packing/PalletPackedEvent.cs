/*
 * Records a pallet being packed: when and by whom, its expected delivery date, the trays on it,
 * and an optional central number, customer and pallet type. Envelop passes the pallet guid to
 * Envelope.Create, the same argument the fixed and deleted pallet events pass.
 */
using System;
using Yummy.Types;

namespace Yummy.Packing
{
    public class PalletPackedEvent : IYummyEvent
    {
        readonly Guid id;
        readonly Guid palletGuid;
        /// <summary>
        /// Nullable, as are customerId and palletTypeId. None of the three is checked, so the event
        /// can be built with any of them missing.
        /// </summary>
        readonly int? centralNumber;
        /// <summary>
        /// packedAt keeps an offset, while estimatedDeliveryDate is a plain DateTime, so align
        /// their kinds before comparing the two.
        /// </summary>
        readonly DateTimeOffset packedAt;
        readonly DateTime estimatedDeliveryDate;
        readonly PalletTray[] trays;
        readonly string packer;
        readonly int? customerId;

        public PalletPackedEvent(Guid id, Guid palletGuid, int? centralNumber, DateTimeOffset packedAt, DateTime estimatedDeliveryDate, PalletTray[] trays,
            string packer, int? customerId, int? palletTypeId)
        {
            this.id = id;
            this.palletGuid = palletGuid;
            this.centralNumber = centralNumber;
            this.packedAt = packedAt;
            this.estimatedDeliveryDate = estimatedDeliveryDate;
            // The tray array is stored by reference, not copied, so later changes to it show
            // through Trays.
            this.trays = trays;
            this.packer = packer;
            this.customerId = customerId;
            PalletTypeId = palletTypeId;
        }

        public IEnvelope Envelop(string orgCode, string username, string stationName)
        {
            return Envelope<PalletPackedEvent>.Create(this, orgCode, username, stationName, palletGuid);
        }

        public int EventStream => 50;
        public Guid Id => id;
        public Guid PalletGuid => palletGuid;
        public int? CentralNumber => centralNumber;
        public DateTimeOffset PackedAt => packedAt;
        public DateTime EstimatedDeliveryDate => estimatedDeliveryDate;
        public PalletTray[] Trays => trays;
        public string Packer => packer;
        public int? CustomerId => customerId;
        public int? PalletTypeId { get; private set; }
    }
}
