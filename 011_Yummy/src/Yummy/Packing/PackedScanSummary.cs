using Yummy.List;

namespace Yummy.Packing;

/// <summary>
/// The trays of one punnet type scanned at one moment: a single scan of a stack of trays, as the
/// packing review lists them.
/// </summary>
public record PackedScanSummary(DateTime PackedAt, string PunnetType, int TrayCount)
{
    /// <summary>
    /// Groups the trays by scan time and punnet type, in scan order. A punnet type id that no
    /// given type has is shown as "#id".
    /// </summary>
    public static IEnumerable<PackedScanSummary> Summarise(IEnumerable<PackedTray> trays, IEnumerable<PunnetType> punnetTypes)
    {
        var names = punnetTypes.GroupBy(a => a.PunnetTypeId).ToDictionary(g => g.Key, g => g.First().Description);
        return trays
            .GroupBy(a => (a.PackedAt, a.PunnetTypeId))
            .OrderBy(g => g.Key.PackedAt)
            .Select(g => new PackedScanSummary(g.Key.PackedAt,
                names.TryGetValue(g.Key.PunnetTypeId, out var name) ? name : $"#{g.Key.PunnetTypeId}",
                g.Count()))
            .ToArray();
    }
}
