using Yummy.List;

namespace Yummy.Packing.PunnetIssue;

/// <summary>
/// Helpers for punnet issue sheets that need no screen.
/// </summary>
public static class PissuTools
{
    /// <summary>
    /// The punnet types that appear in the given punnet issue events, lighter first and then by
    /// description, as the sheet's columns are ordered. Types without events are left out.
    /// </summary>
    public static PunnetType[] FindActivePunnetTypes(IEnumerable<PunnetType> punnetTypes, IEnumerable<PackingPunnet> events)
    {
        var used = events.Select(e => e.PunnetTypeId).ToHashSet();
        return punnetTypes
            .Where(p => used.Contains(p.PunnetTypeId))
            .OrderBy(p => p.Weight)
            .ThenBy(p => p.Description)
            .ToArray();
    }
}
