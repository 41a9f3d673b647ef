/*
 * Flat, mutable protobuf-net transfer shape for a tray that adds pallet and grower links and a
 * punnet count. FromPalletTray builds one from a domain tray, its pallet and the punnet type list.
 * ToPalletTray converts back and returns null when the cultivar or punnet type is missing. Update
 * copies the editable values from another DTO onto an existing one.
 */
using System;
using System.Linq;
using Yummy.List;

namespace Yummy.Packing
{
    [ProtoBuf.ProtoContract]
    public class PalletTrayDto
    {
        [ProtoBuf.ProtoMember(1)] public int? Id { get; set; }

        [ProtoBuf.ProtoMember(2)] public Guid Guid { get; set; }

        [ProtoBuf.ProtoMember(3)] public Guid PalletGuid { get; set; }

        [ProtoBuf.ProtoMember(4)] public int? PalletId { get; set; }

        [ProtoBuf.ProtoMember(5)] public int TrayCount { get; set; }

        [ProtoBuf.ProtoMember(6)] public int PunnetCount { get; set; }

        [ProtoBuf.ProtoMember(7)] public int? PunnetTypeId { get; set; }

        [ProtoBuf.ProtoMember(8)] public Guid? CultivarId { get; set; }

        [ProtoBuf.ProtoMember(9)] public string Size { get; set; }

        [ProtoBuf.ProtoMember(10)] public string Grade { get; set; }

        [ProtoBuf.ProtoMember(11)] public decimal? TrayPrice { get; set; }

        [ProtoBuf.ProtoMember(12)] public int? GrowerId { get; set; }

        /// <summary>
        /// New DTOs default ModifiedAt to the current local time; FromPalletTray sets it to null
        /// explicitly.
        /// </summary>
        [ProtoBuf.ProtoMember(13)] public DateTimeOffset? ModifiedAt { get; set; } = DateTimeOffset.Now;

        /// <summary>
        /// PackageTypeId has no ProtoMember, so it is not part of the serialized message; in this
        /// code only FromPalletTray sets it.
        /// </summary>
        public int? PackageTypeId
        {
            get;
            private set;
        }

        /// <summary>
        /// Id, Guid, PalletGuid, PalletId, ModifiedAt and PackageTypeId are not copied, so the
        /// target keeps its identity and timestamp.
        /// </summary>
        public void Update(PalletTrayDto tray)
        {
            TrayCount = tray.TrayCount;
            PunnetCount = tray.PunnetCount;
            PunnetTypeId = tray.PunnetTypeId;
            CultivarId = tray.CultivarId;
            Size = tray.Size;
            Grade = tray.Grade;
            TrayPrice = tray.TrayPrice;
            GrowerId = tray.GrowerId;
        }

        public static PalletTray ToPalletTray(PalletTrayDto dto)
        {
            // PalletTray's constructor needs both values as non-nullable types, so a DTO missing
            // either one yields null, which callers must handle.
            if (dto.CultivarId == null || dto.PunnetTypeId == null) return null;
            return
                new PalletTray(
                    dto.Id,
                    dto.Guid,
                    (int)dto.PunnetTypeId,
                    (Guid)dto.CultivarId,
                    dto.Size,
                    dto.Grade,
                    dto.TrayCount,
                    dto.TrayPrice,
                    dto.PunnetCount,
                    packageTypeId: dto.PackageTypeId
                );
        }

        public static PalletTrayDto FromPalletTray(PalletTray tray, Pallet pallet, PunnetType[] ptypes, int? growerId)
        {
            if (tray == null) throw new ArgumentNullException(nameof(tray));
            if (pallet == null) throw new ArgumentNullException(nameof(pallet));
            if (ptypes == null) throw new ArgumentNullException(nameof(ptypes));

            var punnetType = ptypes.FirstOrDefault(a => a.PunnetTypeId == tray.PunnetTypeId);
            // An unknown punnet type throws here, whereas CalculateWeightFaceValueKgs returns 0 in
            // that case.
            if (punnetType == null) throw new Exception($"punnet type id = {tray.PunnetTypeId} not found");
            return
                new PalletTrayDto
                {
                    Id = tray.Id,
                    Guid = tray.Guid,
                    PalletGuid = pallet.PalletGuid,
                    PalletId = pallet.GrowerPalletId,
                    TrayCount = tray.TrayCount,
                    PunnetCount = (int?)tray.InnerCount ?? punnetType.DefaultTrayCount,
                    PunnetTypeId = tray.PunnetTypeId,
                    CultivarId = tray.CultivarId,
                    Size = tray.Size,
                    Grade = tray.Grade,
                    TrayPrice = tray.TrayPrice,
                    GrowerId = growerId,
                    ModifiedAt = null,
                    PackageTypeId = tray.PackageTypeId
                };
        }
    }
}
