using ProtoBuf;

namespace Yummy.Agronomy;

/// <summary>
/// A planted block of a field for the period from EffectiveDate until ExpiryDate (open when
/// null): its number and name, cultivar, runner grower, location and planting.
/// </summary>
[ProtoContract(SkipConstructor = true)]
public class Block
{
    public Block(int blockId, int fieldNumber, string name, DateTime effectiveDate, DateTime? expiryDate, int locationId,
        Guid cultivarGuid, int? plantCount, DateTime? plantedAt, Guid? growerId, decimal? area, string? locationName = null)
    {
        BlockId = blockId;
        FieldNumber = fieldNumber;
        Name = name;
        EffectiveDate = effectiveDate;
        ExpiryDate = expiryDate;
        LocationId = locationId;
        CultivarGuid = cultivarGuid;
        PlantCount = plantCount;
        PlantedAt = plantedAt;
        GrowerId = growerId;
        Area = area;
        LocationName = locationName;
        Rows = new List<BlockRow>();
    }

    [ProtoMember(1)] public int BlockId { get; private set; }
    [ProtoMember(2)] public int FieldNumber { get; private set; }
    [ProtoMember(3)] public string Name { get; private set; }
    [ProtoMember(4)] public DateTime EffectiveDate { get; private set; }
    [ProtoMember(5)] public DateTime? ExpiryDate { get; private set; }
    [ProtoMember(6)] public int LocationId { get; private set; }
    [ProtoMember(7)] public Guid CultivarGuid { get; private set; }
    [ProtoMember(8)] public int? PlantCount { get; private set; }
    [ProtoMember(9)] public DateTime? PlantedAt { get; private set; }
    [ProtoMember(10)] public Guid? GrowerId { get; private set; }
    [ProtoMember(11)] public decimal? Area { get; private set; }
    [ProtoMember(12)] public string? LocationName { get; private set; }
    [ProtoMember(13)] public IEnumerable<BlockRow> Rows { get; private set; }

    public int RowCount => Rows?.Count() ?? 0;

    public string DisplayName => GetDisplayName(Name, FieldNumber);

    public void SetRows(IEnumerable<BlockRow> rows) => Rows = rows?.ToList() ?? new List<BlockRow>();

    public bool IsActiveOn(DateTime date) => EffectiveDate <= date && (ExpiryDate is null || ExpiryDate > date);

    public static string GetDisplayName(string name, int fieldNumber) =>
        string.IsNullOrEmpty(name) ? $"Block {fieldNumber}" : name;

    /// <summary>
    /// The version of each block number in effect on the date; where periods overlap the latest
    /// effective one wins.
    /// </summary>
    public static IEnumerable<Block> FindActiveOnDate(IEnumerable<Block> blocks, DateTime date) =>
        blocks.Where(a => a.IsActiveOn(date))
            .GroupBy(a => a.BlockId)
            .Select(g => g.OrderByDescending(a => a.EffectiveDate).First())
            .ToList();

    /// <summary>
    /// The block periods in effect at any time from periodStart to periodEnd, each field number's
    /// periods ending where its next one begins.
    /// </summary>
    public static IEnumerable<Block> FindActiveDuringPeriod(IEnumerable<Block> blocks, DateTime periodStart, DateTime periodEnd) =>
        Yummy.Types.YummyEffectiveDateUtil.FindItemsActiveDuringPeriod(blocks, periodStart, periodEnd,
            a => a.EffectiveDate, a => a.FieldNumber, a => a.ExpiryDate);

    /// <summary>
    /// Each block period with the date it actually ends: its own expiry, or else the start of the
    /// next period of the same field number, or null when it is the last.
    /// </summary>
    public static IEnumerable<(Block Block, DateTime? ExpiryDate)> MatchExpiry(IEnumerable<Block> blocks) =>
        blocks.GroupBy(a => a.FieldNumber)
            .SelectMany(g =>
            {
                var ordered = g.OrderBy(a => a.EffectiveDate).ToArray();
                return ordered.Select((block, i) =>
                    (block, block.ExpiryDate ?? (i + 1 < ordered.Length ? ordered[i + 1].EffectiveDate : (DateTime?)null)));
            })
            .ToList();
}

/// <summary>
/// A cell (a stretch of a row) of a block row for a period.
/// </summary>
[ProtoContract(SkipConstructor = true)]
public record BlockCell(
    [property: ProtoMember(1)] int CellId,
    [property: ProtoMember(2)] int RowId,
    [property: ProtoMember(3)] int BlockId,
    [property: ProtoMember(4)] int CellNumber,
    [property: ProtoMember(5)] string CellName,
    [property: ProtoMember(6)] DateTime EffectiveDate,
    [property: ProtoMember(7)] DateTime? ExpiryDate,
    [property: ProtoMember(8)] int LengthM,
    [property: ProtoMember(9)] int? PlantCount,
    [property: ProtoMember(10)] Guid? CultivarGuid = null)
{
    /// <summary>
    /// Each cell version with the date it actually ends, cells paired by CellNumber as in the
    /// block cell store.
    /// </summary>
    public static IEnumerable<(BlockCell Cell, DateTime? ExpiryDate)> MatchExpiry(IEnumerable<BlockCell> cells) =>
        Yummy.Types.YummyEffectiveDateUtil.MatchExpiryDates(cells, a => a.EffectiveDate, a => a.CellNumber, a => a.ExpiryDate);

    public static string GetDisplayName(string name, int cellNumber) =>
        string.IsNullOrEmpty(name) ? $"Cell {cellNumber}" : name;
}
