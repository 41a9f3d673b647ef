using System;
using System.Collections.Generic;
using System.Linq;
using Yummy.Picking;

namespace ZensaRix.Financial;

/// <summary>
/// A row of the daily picking pay list: one day's picking at a location for a division, its
/// units added up, with the cost of a kilo picked.
/// </summary>
public class DailyPickingStatsVM
{
    public DailyPickingStatsVM(DateTime workDate, int locationId, string locationName, string divisionCode,
        decimal kgsPicked, decimal outersPicked, decimal innersPicked, decimal cost)
    {
        WorkDate = workDate;
        LocationId = locationId;
        LocationName = locationName;
        DivisionCode = divisionCode;
        KgsPicked = kgsPicked;
        OutersPicked = outersPicked;
        InnersPicked = innersPicked;
        Cost = cost;
    }

    public DateTime WorkDate { get; }
    public int LocationId { get; }
    public string LocationName { get; }
    public string DivisionCode { get; }
    public decimal KgsPicked { get; }
    public decimal OutersPicked { get; }
    public decimal InnersPicked { get; }
    public decimal Cost { get; }

    /// <summary>
    /// Null when nothing was weighed.
    /// </summary>
    public decimal? CostPerKg => KgsPicked > 0 ? Cost / KgsPicked : null;

    public static DailyPickingStatsVM ToVM(DailyPickingStats stats)
    {
        var units = stats.UnitStats ?? [];
        return new DailyPickingStatsVM(stats.WorkDate, stats.LocationId, stats.LocationName, stats.DivisionCode,
            units.Sum(a => a.KgsPicked), units.Sum(a => a.OutersPicked), units.Sum(a => a.InnersPicked), units.Sum(a => a.Cost));
    }
}

/// <summary>
/// The season's daily picking added up: the days picked, what was picked and what it cost.
/// </summary>
public class DailyPickingStatsSeason
{
    public DailyPickingStatsSeason(IEnumerable<DailyPickingStats> picks)
    {
        var rows = picks.Select(DailyPickingStatsVM.ToVM).ToArray();
        Days = rows.Select(a => a.WorkDate.Date).Distinct().Count();
        KgsPicked = rows.Sum(a => a.KgsPicked);
        OutersPicked = rows.Sum(a => a.OutersPicked);
        InnersPicked = rows.Sum(a => a.InnersPicked);
        Cost = rows.Sum(a => a.Cost);
    }

    public int Days { get; }
    public decimal KgsPicked { get; }
    public decimal OutersPicked { get; }
    public decimal InnersPicked { get; }
    public decimal Cost { get; }
    public decimal? CostPerKg => KgsPicked > 0 ? Cost / KgsPicked : null;
}
