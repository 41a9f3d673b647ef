using Yummy.List;
using Yummy.Sales;
using Yummy.Types;

namespace Yummy.Financial;

/// <summary>
/// One week's sales: trays sold, what the priced trays fetched, the charges taken off, and the
/// estimated return: the net sales with unpriced trays valued at their punnet type's price that
/// week. The screen fills
/// in the standard trays and their price afterwards.
/// </summary>
public class SalesTotalsWeek
{
    public SalesTotalsWeek(DateTime weekStarting, int trays, int unpricedTrays, decimal salesGross, decimal charges, decimal salesEstimated)
    {
        WeekStarting = weekStarting;
        Trays = trays;
        UnpricedTrays = unpricedTrays;
        SalesGross = salesGross;
        Charges = charges;
        SalesEstimated = salesEstimated;
    }

    public DateTime WeekStarting { get; private set; }
    public int Trays { get; private set; }
    public int UnpricedTrays { get; private set; }
    public decimal SalesGross { get; private set; }
    public decimal Charges { get; private set; }
    public decimal SalesNet => SalesGross - Charges;
    public decimal SalesEstimated { get; private set; }
    public int? StandardTrays { get; set; }
    public decimal? StandardTrayPrice { get; set; }

    /// <summary>
    /// The season's sales added up by the week of their sale date, weeks in date order. Sales
    /// dated outside the season are left out. An unpriced tray adds the tray-weighted price its
    /// punnet type fetched that week to the net sales in the estimate, or nothing when none of
    /// that type was priced.
    /// </summary>
    public static IEnumerable<SalesTotalsWeek> FromSeasonSales(IEnumerable<Sale> sales, YummySeason season, IEnumerable<PunnetType> punnetTypes)
    {
        var inSeason = sales.Where(s => s.SaleDate.Date >= season.StartDate && s.SaleDate.Date <= season.EndDate).ToArray();
        var prices = Sale.EstimateWeeklyPrices(inSeason, punnetTypes ?? []).ToList();
        return inSeason
            .GroupBy(s => YummyWeek.FromDate(s.SaleDate).StartDate)
            .OrderBy(g => g.Key)
            .Select(g =>
            {
                var unpricedValue = g.SelectMany(s => s.Trays).Where(t => !t.TrayPrice.HasValue)
                    .Sum(t => t.TrayCount * (prices.FirstOrDefault(p => p.Week.StartDate == g.Key && p.PunnetTypeId == t.PunnetTypeId)?.TrayPrice ?? 0m));
                var gross = g.Sum(s => s.SalesGross);
                var charges = g.Sum(s => s.TotalCharges);
                return new SalesTotalsWeek(g.Key, g.Sum(s => s.TrayCount), g.Sum(s => s.UnpricedTrays), gross, charges, gross - charges + unpricedValue);
            })
            .ToArray();
    }
}
