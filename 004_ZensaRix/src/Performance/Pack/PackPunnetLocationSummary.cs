/*
 * Immutable per-location snapshot of packer and punnet-type counts, packed totals for today and
 * the week, and a closing balance, all set once through the primary constructor.
 */
namespace ZensaRix.Performance.Pack;

public class PackPunnetLocationSummary(int locationId, string locationName, int packerCount, int punnetTypeCount, int packedToday, int packedWeek, int closingBalance)
{
    public int LocationId { get; } = locationId;
    public string LocationName { get; } = locationName;
    public int PackerCount { get; } = packerCount;
    public int PunnetTypeCount { get; } = punnetTypeCount;
    public int PackedToday { get; } = packedToday;
    public int PackedWeek { get; } = packedWeek;
    public int ClosingBalance { get; } = closingBalance;
}
