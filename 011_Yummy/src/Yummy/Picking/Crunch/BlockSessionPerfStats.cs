/*
 * Builds one performance record per block worked in a pick session. It groups the session's pick
 * events by block, sums their hours, weights, counts and cost, and merges their pay units by name
 * and detail. Block, cultivar and grower details come from the supplied lists, with fallback
 * values when a block is not found.
 */
using System.Text.Json.Serialization;

namespace Yummy.Picking.Crunch;

public record BlockSessionPerfStats(
    int BlockId, int FieldNumber, string BlockName, int PlantCount, string CultivarName, string Nursery,
    string? BlockGroup,
    string OrgCode,
    int? SessionId, string? SessionName, DateTime WorkDate, string DivisionCode, string DivisionName,
    string LocationName, string ActivityName, DateTimeOffset ModifiedAt,
    decimal HoursWorked, int WorkerCount, PickUnitCost[] Units,
    decimal KgsPicked, decimal RubbishKgs, decimal OuterCount, decimal InnerCount, decimal Cost
    )
{
    public static IEnumerable<BlockSessionPerfStats> CreateFrom(string orgCode, PickSession session, IEnumerable<PickEventPerformance> pickEvents,
        IEnumerable<Yummy.Agronomy.Block> blocks, IEnumerable<Yummy.List.Cultivar> cultivars,
        IEnumerable<Yummy.List.RunnerGrower> growers, DateTimeOffset readTime)
    {
        // Aggregate the pick events into block based stats then join with the session and block and cultivar info to create the final stats
        var blockAgg = from p in pickEvents group p by p.BlockId into g select (g.Key, g.OrderBy(a => a.RecordedAt).ToList());

        var stats = new List<BlockSessionPerfStats>();

        foreach (var (blockId, blockEvents) in blockAgg)
        {
            // Each block group does a linear search of the supplied lists. If no block matches,
            // the cultivar and grower stay null too, so the record uses the block id as field
            // number, a placeholder name, 10000 plants and "Unknown cultivar".
            var ba = blocks.FirstOrDefault(a => a.BlockId == blockId);
            var ca = ba is null ? null : cultivars.FirstOrDefault(a => a.CultivarGuid == ba.CultivarGuid);
            var ga = ba is null ? null : growers.FirstOrDefault(a => a.GrowerId == ba.GrowerId);

            var unitAgg = blockEvents.SelectMany(a => a.Units).ToList();
            // Units with the same UnitName and UnitDetail are summed. Variant, outer and inner
            // names and IsRubbish are taken from the first unit, which is from the earliest
            // recorded event because events are ordered by RecordedAt. For example, two
            // "Bin"/"Large" units with payable qty 3 and 2 become one unit with 5.
            var units = from u in unitAgg
                group u by new { u.UnitName, u.UnitDetail } into g
                select new PickUnitCost(
                        g.Key.UnitName, g.Key.UnitDetail, g.First().PayableVariantName,
                        g.Sum(a => a.PayableQty), g.Sum(a => a.Kgs), g.Sum(a => a.OuterCount),
                        g.First().OuterName, g.Sum(a => a.InnerCount), g.First().InnerName,
                        g.First().IsRubbish, g.Sum(a => a.Cost)
                        );

            // WorkerCount counts distinct employee ids, so one picker with three events counts
            // once. Events with a null cost add zero. The OuterCount field receives the summed
            // ContainerCount, and BlockGroup is always null here.
            var s = new BlockSessionPerfStats(
                ba?.BlockId ?? blockId, ba?.FieldNumber ?? blockId, ba?.Name ?? $"Unknown block {blockId}",
                ba?.PlantCount ?? 10000,
                ca?.Description ?? "Unknown cultivar",
                ga?.Description,
                null,
                orgCode,
                session.SessionId, session.SessionDescription, session.WorkDate,
                session.DivisionCode, session.DivisionName, session.LocationName, session.ActivityName,
                ModifiedAt: readTime,
                blockEvents.Sum(a => a.HoursWorked), blockEvents.Select(a => a.EmployeeId).Distinct().Count(), units.ToArray(),
                blockEvents.Sum(a => a.KgsPicked), blockEvents.Sum(a => a.RubbishKgs), blockEvents.Sum(a => a.ContainerCount),
                blockEvents.Sum(a => a.InnerCount),
                blockEvents.Sum(a => a.Cost ?? 0)
            );
            stats.Add(s);
        }
        return stats;
    }

    [JsonIgnore] public decimal GoodKgs => KgsPicked - RubbishKgs;
    /// <summary>
    /// When no hours are recorded, this returns 0 instead of dividing by zero. For example, 120 kg
    /// over 8 h gives 15.
    /// </summary>
    [JsonIgnore] public decimal KgsPerHour => HoursWorked == 0 ? 0 : KgsPicked / HoursWorked;
    /// <summary>
    /// For example, 120 kg picked with 20 kg rubbish over 8 h gives 100 / 8 = 12.5.
    /// </summary>
    [JsonIgnore] public decimal GoodKgsPerHour => HoursWorked == 0 ? 0 : (KgsPicked - RubbishKgs) / HoursWorked;
}
