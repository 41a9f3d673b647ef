/*
 * Checks how punnet sales become standard trays. Sales are grouped into season weeks, then turned
 * into tray counts per punnet type, in the order the types are given. Those counts are weighed
 * against a standard tray of 15 × 250 g. Only types that have sales count as used.
 */
using Xunit;
using Yummy.Alg;
using Yummy.List;
using Yummy.Sales;
using Yummy.Types;

namespace Program.Tests;

public class StandardTraysTests
{
    /// <summary>
    /// Only the id, grams per punnet and punnets per tray vary between these types; every other
    /// argument is fixed.
    /// </summary>
    static PunnetType Punnet(int id, int grams, int perTray)
        => new(id, "p" + id, "P" + id, grams, perTray, false, id, null, "T", "P", null, "punnet", "tray", "B");

    [Fact]
    public void PunnetSales_GiveStandardTraysAWeek()
    {
        var day = new DateTime(2026, 3, 4);
        var season = YummySeason.FromDate(day, 7);
        PunnetType[] types = [Punnet(1, 250, 15), Punnet(2, 500, 8), Punnet(3, 125, 12)];
        PunnetSaleDay[] sales =
        [
            new(day, 1, 10, 100m), new(day, 1, 20, 200m), new(day, 2, 15, 300m),
            new(day.AddDays(7), 1, 5, 50m),
        ];

        var weeks = SalesReporting.PunnetSaleWeeksToMatrix(SalesReporting.PunnetSaleDaysToWeeks(sales, season), types).ToArray();

        // 30 standard trays of 15 x 250 g, and 15 trays of 8 x 500 g hold 16 standard trays.
        Assert.Equal([YummyWeek.FromDate(day), YummyWeek.FromDate(day.AddDays(7))], weeks.Select(a => a.Week));
        // There is one slot per type in the types array. Type 1 sums 10 + 20 sold on the same day,
        // type 2 has 15, and type 3 has no sales but still gets a zero slot.
        Assert.Equal([30, 15, 0], weeks[0].TrayCounts);
        // The standard tray weighs 15 × 250 = 3750 g. Type 2 gives 15 × 8 × 500 / 3750 = 16, which
        // is added to type 1's 30.
        Assert.Equal(46m, SalesReporting.CalculateStandardTrays(weeks[0], 15, 250));
        Assert.Equal(5m, SalesReporting.CalculateStandardTrays(weeks[1], 15, 250));
        Assert.Equal([1, 2], SalesReporting.UsedPunnetTypes(sales, types).Select(a => a.PunnetTypeId));
    }
}
