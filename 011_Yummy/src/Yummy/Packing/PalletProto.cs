/*
 * Carries a Pallet's values as a protobuf-net contract so that pallets can be serialized.
 * FromPallet copies a Pallet into this shape, the serializer writes members 1 to 16, and ToPallet
 * rebuilds a Pallet from a deserialized instance. The setters are private, so within this code
 * only the constructor and the serializer assign the properties. Trays are held as PalletTray,
 * which is itself a protobuf contract, so the nested trays travel in the same message.
 */
using System;
using ProtoBuf;

namespace Yummy.Packing
{
    /// <summary>
    /// SkipConstructor makes protobuf-net create instances without running the constructor, so the
    /// null-to-empty substitution for Trays is skipped on deserialization and an absent Trays field
    /// can be left null.
    /// </summary>
    [ProtoContract(SkipConstructor = true)]
    public class PalletProto
    {
        public PalletProto(
            int? centralNumber,
            int? growerPalletId,
            Guid palletGuid,
            DateTimeOffset packedAt,
            string stationName,
            string creator,
            int? saleId,
            Guid? saleGuid,
            string growerCode,
            DateTime estimatedDeliveryDate,
            DateTimeOffset? dateShipped,
            DateTimeOffset? dateReceived,
            DateTimeOffset? dateContentsConfirmed,
            string notes,
            PalletTray[] trays,
            int? palletTypeId)
        {
            CentralNumber = centralNumber;
            GrowerPalletId = growerPalletId;
            PalletGuid = palletGuid;
            PackedAt = packedAt;
            StationName = stationName;
            Creator = creator;
            SaleId = saleId;
            SaleGuid = saleGuid;
            GrowerCode = growerCode;
            EstimatedDeliveryDate = estimatedDeliveryDate;
            DateShipped = dateShipped;
            DateReceived = dateReceived;
            DateContentsConfirmed = dateContentsConfirmed;
            Notes = notes;
            // A null trays argument becomes an empty array, so a constructed instance can be
            // enumerated without a null check.
            Trays = trays ?? new PalletTray[0];
            PalletTypeId = palletTypeId;
        }

        /// <summary>
        /// The ProtoMember numbers are the wire field tags, so renumbering or reusing one would
        /// make previously serialized pallets read into the wrong properties.
        /// </summary>
        [ProtoMember(1)] public int? CentralNumber { get; private set; }

        [ProtoMember(2)] public int? GrowerPalletId { get; private set; }

        [ProtoMember(3)] public Guid PalletGuid { get; private set; }

        [ProtoMember(4)] public DateTimeOffset PackedAt { get; private set; }

        [ProtoMember(5)] public string StationName { get; private set; }

        [ProtoMember(6)] public string Creator { get; private set; }

        [ProtoMember(7)] public int? SaleId { get; private set; }

        [ProtoMember(8)] public Guid? SaleGuid { get; private set; }

        [ProtoMember(9)] public string GrowerCode { get; private set; }

        [ProtoMember(10)] public DateTime EstimatedDeliveryDate { get; private set; }

        [ProtoMember(11)] public DateTimeOffset? DateShipped { get; private set; }

        [ProtoMember(12)] public DateTimeOffset? DateReceived { get; private set; }

        [ProtoMember(13)] public DateTimeOffset? DateContentsConfirmed { get; private set; }

        [ProtoMember(14)] public string Notes { get; private set; }

        [ProtoMember(15)] public PalletTray[] Trays { get; private set; }

        [ProtoMember(16)] public int? PalletTypeId { get; private set; }

        /// <summary>
        /// Copies each field into Pallet's constructor in the same argument order as this class's
        /// constructor, passing the Trays array along as is.
        /// </summary>
        public static Pallet ToPallet(PalletProto pro)
        {
            return new Pallet(
                pro.CentralNumber,
                pro.GrowerPalletId,
                pro.PalletGuid,
                pro.PackedAt,
                pro.StationName,
                pro.Creator,
                pro.SaleId,
                pro.SaleGuid,
                pro.GrowerCode,
                pro.EstimatedDeliveryDate,
                pro.DateShipped,
                pro.DateReceived,
                pro.DateContentsConfirmed,
                pro.Notes,
                pro.Trays,
                pro.PalletTypeId);
        }

        /// <summary>
        /// Inverse of ToPallet; a null p throws NullReferenceException on the first property read.
        /// </summary>
        public static PalletProto FromPallet(Pallet p)
        {
            return new PalletProto(
                p.CentralNumber,
                p.GrowerPalletId,
                p.PalletGuid,
                p.PackedAt,
                p.StationName,
                p.Creator,
                p.SaleId,
                p.SaleGuid,
                p.GrowerCode,
                p.EstimatedDeliveryDate,
                p.DateShipped,
                p.DateReceived,
                p.DateContentsConfirmed,
                p.Notes,
                p.Trays,
                p.PalletTypeId);
        }
    }
}
