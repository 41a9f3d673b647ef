/*
 * Represents one line of trays on a pallet and is serialized with protobuf-net. Its values come
 * from the constructor or the serializer, and after that only TrayPrice changes, through Apply.
 * GetLinePrice and CalculateWeightFaceValueKgs derive totals from TrayCount.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ProtoBuf;
using Yummy.List;
using Yummy.Sales;

namespace Yummy.Packing
{
    [ProtoContract(SkipConstructor = true)]
    public class PalletTray
    {
        public PalletTray(
            int? id,
            Guid guid,
            int punnetTypeId,
            Guid cultivarId,
            string size,
            string grade,
            int trayCount,
            decimal? trayPrice,
            decimal? innerCount,
            int? packageTypeId = null)
        {
            Id = id;
            Guid = guid;
            PunnetTypeId = punnetTypeId;
            CultivarId = cultivarId;
            Size = size;
            Grade = grade;
            TrayCount = trayCount;
            TrayPrice = trayPrice;
            InnerCount = innerCount;
            PackageTypeId = packageTypeId;
        }

        [ProtoMember(1)] public int? Id { get; private set; }

        [ProtoMember(2)] public Guid Guid { get; private set; }

        [ProtoMember(3)] public int PunnetTypeId { get; private set; }

        [ProtoMember(4)] public Guid CultivarId { get; private set; }

        [ProtoMember(5)] public string Size { get; private set; }

        [ProtoMember(6)] public string Grade { get; private set; }

        [ProtoMember(7)] public int TrayCount { get; private set; }

        [ProtoMember(8)] public decimal? TrayPrice { get; private set; }

        [ProtoMember(9)] public decimal? InnerCount { get; private set; }

        [ProtoMember(10)] public int? PackageTypeId { get; private set; }

        public decimal? GetLinePrice()
        {
            // Uses lifted decimal arithmetic, so a null TrayPrice gives a null line price; for
            // example, 12.50 × 40 trays gives 500.00.
            return TrayPrice * TrayCount;
        }

        public double CalculateWeightFaceValueKgs(IEnumerable<PunnetType> allPunnets)
        {
            var pt = allPunnets.FirstOrDefault(a => a.PunnetTypeId == PunnetTypeId);
            if (pt == null) return 0;
            // Example: 10 trays × 12 punnets per tray × Weight 250 / 1000 gives 30. An unknown
            // punnet type gives 0 rather than an error.
            return TrayCount * pt.DefaultTrayCount * pt.Weight / 1000.0;
        }

        public void Apply(SaleTraysPricedEvent message)
        {
            // Only trays whose Guid appears in the event's list are repriced; all other trays keep
            // their current price.
            if (message.PalletTrayGuids.Contains(Guid))
            {
                TrayPrice = message.TrayPrice;
            }
        }
    }
}
