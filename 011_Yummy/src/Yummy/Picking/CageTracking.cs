using Yummy.Types;

namespace Yummy.Picking
{
    /// <summary>
    /// The farm's cages and cage types, as the cage list query returns them.
    /// </summary>
    public record CagePacket(CageDto[]? Cages, CageType[]? CageTypes);

    /// <summary>
    /// One cage (bin) by its number and type.
    /// </summary>
    public record CageDto(int CageNumber, int CageTypeId, string? Description);

    /// <summary>
    /// A kind of cage: what the cage and the trays it carries are called, and what it weighs empty.
    /// </summary>
    public record CageType(int CageTypeId, string Description, string ContainerName, string TrayContainerName, decimal EmptyWeight);

    /// <summary>
    /// A cage was scanned at a point on its round (ScanType, e.g. "fill"), with the trays it then held.
    /// </summary>
    public record CageScannedEvent(Guid Id, int CageNumber, int CageTypeId, DateTimeOffset ScannedAt, string ScanType,
        int? LocationId, string? DivisionCode, int? TrayDefinitionId, int? FillCount, string StationName,
        int EventStream = YummyEventStreams.Picking) : IYummyEvent, ICageScan
    {
        public IEnvelope Envelop(string orgCode, string username, string stationName)
            => Envelope<CageScannedEvent>.Create(this, orgCode, username, stationName, Id);
    }

    /// <summary>
    /// A cage was weighed full, which ends its round.
    /// </summary>
    public record CageWeighedEvent(Guid Id, int CageNumber, int CageTypeId, DateTimeOffset ScannedAt, decimal GrossWeight,
        string StationName, int EventStream = YummyEventStreams.Picking) : IYummyEvent, ICageScan
    {
        public IEnvelope Envelop(string orgCode, string username, string stationName)
            => Envelope<CageWeighedEvent>.Create(this, orgCode, username, stationName, Id);
    }

    /// <summary>
    /// The cage scans and weighings of a period.
    /// </summary>
    public record CageScanPacket(CageScannedEvent[]? Scans, CageWeighedEvent[]? Weighs)
    {
        /// <summary>
        /// Scans and weighings together, in the order they were made.
        /// </summary>
        public IEnumerable<ICageScan> GetScans()
            => (Scans ?? []).Cast<ICageScan>().Concat(Weighs ?? []).OrderBy(a => a.ScannedAt).ToArray();
    }

    /// <summary>
    /// One round of a cage: its scans from the first after its last weighing up to and including
    /// the next weighing. A round not yet weighed is open and has no weight.
    /// </summary>
    public class CageOrbit(int cageNumber, CageType? cageType, ICageScan[] scans)
    {
        public int CageNumber { get; } = cageNumber;
        public CageType? CageType { get; } = cageType;
        public ICageScan[] Scans { get; } = scans;

        public DateTimeOffset StartedAt => Scans[0].ScannedAt;
        public CageWeighedEvent? Weighing => Scans.OfType<CageWeighedEvent>().LastOrDefault();
        public bool IsOpen => Weighing == null;
        public string ContainerName => CageType?.ContainerName ?? "Cage";
        public string TrayContainerName => CageType?.TrayContainerName ?? "Tray";

        /// <summary>
        /// The trays of the round's last fill count, or null when no scan counted them.
        /// </summary>
        public int? FillCount => Scans.OfType<CageScannedEvent>().LastOrDefault(a => a.FillCount.HasValue)?.FillCount;

        public decimal? GrossWeight => Weighing?.GrossWeight;

        /// <summary>
        /// The gross weight less the cage type's empty weight; null until weighed.
        /// </summary>
        public decimal? NetWeight => GrossWeight - (CageType?.EmptyWeight ?? 0m);

        /// <summary>
        /// Splits each cage's scans, in time order, into rounds that each end at a weighing.
        /// The rounds come in the order they started.
        /// </summary>
        public static IEnumerable<CageOrbit> FromScans(IEnumerable<ICageScan> scans, IEnumerable<CageType> cageTypes)
        {
            var types = cageTypes.ToArray();
            var orbits = new List<CageOrbit>();
            foreach (var cage in scans.GroupBy(a => a.CageNumber))
            {
                var current = new List<ICageScan>();
                foreach (var scan in cage.OrderBy(a => a.ScannedAt))
                {
                    current.Add(scan);
                    if (scan is CageWeighedEvent)
                    {
                        orbits.Add(make(cage.Key, current, types));
                        current = new List<ICageScan>();
                    }
                }
                if (current.Count > 0)
                    orbits.Add(make(cage.Key, current, types));
            }
            return orbits.OrderBy(a => a.StartedAt).ToArray();
        }

        static CageOrbit make(int cageNumber, List<ICageScan> scans, CageType[] types)
        {
            var typeId = scans.Select(a => a switch { CageScannedEvent s => s.CageTypeId, CageWeighedEvent w => w.CageTypeId, _ => (int?)null })
                .LastOrDefault(a => a.HasValue);
            return new CageOrbit(cageNumber, types.FirstOrDefault(a => a.CageTypeId == typeId), scans.ToArray());
        }
    }
}
