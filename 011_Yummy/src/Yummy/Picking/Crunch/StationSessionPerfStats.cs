/*
 * Builds one performance row for each weigh station in a picking session from the session's pick
 * events. CreateFrom groups the events by station, merges each station's unit lines by unit name
 * and detail, and sums the station's hours, kilos, counts and cost. Every row carries the same
 * session fields, and its ModifiedAt is the caller's read time.
 */
using System.Text.Json.Serialization;

namespace Yummy.Picking.Crunch;

/// <summary>
/// A picking session's figures for one weigh station, built the same way as the block figures.
/// </summary>
public record StationSessionPerfStats(
    string StationName,
    string OrgCode,
    int? SessionId, string? SessionName, DateTime WorkDate, string DivisionCode, string DivisionName,
    string LocationName, string ActivityName, DateTimeOffset ModifiedAt,
    decimal HoursWorked, int WorkerCount, PickUnitCost[] Units,
    decimal KgsPicked, decimal RubbishKgs, decimal OuterCount, decimal InnerCount, decimal Cost
    )
{
    /// <summary>
    /// One row for each station with at least one pick event; units group by name and detail
    /// as in BlockSessionPerfStats.
    /// </summary>
    public static IEnumerable<StationSessionPerfStats> CreateFrom(string orgCode, PickSession session,
        IEnumerable<PickEventPerformance> pickEvents, DateTimeOffset readTime)
    {
        // Sorting by RecordedAt makes each unit group's First() values come from the station's
        // earliest event.
        var stationAgg = from p in pickEvents group p by p.StationName into g select (g.Key, g.OrderBy(a => a.RecordedAt).ToList());

        var stats = new List<StationSessionPerfStats>();
        foreach (var (stationName, stationEvents) in stationAgg)
        {
            var unitAgg = stationEvents.SelectMany(a => a.Units).ToList();
            // Lines sharing name and detail add up, so 3 kg and 5 kg become one 8 kg line; names
            // and the rubbish flag come from the first line.
            var units = from u in unitAgg
                group u by new { u.UnitName, u.UnitDetail } into g
                select new PickUnitCost(
                        g.Key.UnitName, g.Key.UnitDetail, g.First().PayableVariantName,
                        g.Sum(a => a.PayableQty), g.Sum(a => a.Kgs), g.Sum(a => a.OuterCount),
                        g.First().OuterName, g.Sum(a => a.InnerCount), g.First().InnerName,
                        g.First().IsRubbish, g.Sum(a => a.Cost)
                        );

            // WorkerCount counts distinct employees, OuterCount sums ContainerCount, and events
            // without a cost add 0.
            stats.Add(new StationSessionPerfStats(
                stationName,
                orgCode,
                session.SessionId, session.SessionDescription, session.WorkDate,
                session.DivisionCode, session.DivisionName, session.LocationName, session.ActivityName,
                ModifiedAt: readTime,
                stationEvents.Sum(a => a.HoursWorked), stationEvents.Select(a => a.EmployeeId).Distinct().Count(), units.ToArray(),
                stationEvents.Sum(a => a.KgsPicked), stationEvents.Sum(a => a.RubbishKgs), stationEvents.Sum(a => a.ContainerCount),
                stationEvents.Sum(a => a.InnerCount),
                stationEvents.Sum(a => a.Cost ?? 0)
            ));
        }
        return stats;
    }

    /// <summary>
    /// For example, 120 kg over 8 hours gives 15; zero hours gives 0 instead of dividing by zero.
    /// </summary>
    [JsonIgnore] public decimal KgsPerHour => HoursWorked == 0 ? 0 : KgsPicked / HoursWorked;
}
