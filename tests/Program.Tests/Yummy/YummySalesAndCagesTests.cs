/*
 * Checks two summaries. Cage scans of a period are split into rounds per cage, each round closed
 * by a weighing. A sale's pallet, tray, charge and payment totals are also worked out.
 */
using Xunit;
using Yummy.Packing;
using Yummy.Picking;
using Yummy.Sales;

namespace Program.Tests;

public class CageTrackingTests
{
    /// <summary>
    /// Every scan is timed in minutes after this single start.
    /// </summary>
    static readonly DateTimeOffset T0 = new(2025, 3, 5, 6, 0, 0, TimeSpan.FromHours(10));

    static CageScannedEvent Fill(int cage, int minutes, int? trays)
        => new(Guid.NewGuid(), cage, 1, T0.AddMinutes(minutes), "fill", 4, "A", 2, trays, "FIELD-1");

    static CageWeighedEvent Weigh(int cage, int minutes, decimal kgs)
        => new(Guid.NewGuid(), cage, 1, T0.AddMinutes(minutes), kgs, "SHED-1");

    [Fact]
    public void ScansOfAPeriodSplitIntoRoundsEndingAtEachWeighing()
    {
        var packet = new CageScanPacket([Fill(7, 0, 40), Fill(7, 30, 60), Fill(7, 90, null), Fill(9, 10, 50)],
            [Weigh(7, 60, 480m), Weigh(9, 40, 380m)]);
        // The cage type's 80 is taken off each weighing: 480 − 80 = 400 and 380 − 80 = 300.
        var types = new[] { new CageType(1, "Bin", "Bin", "Crate", 80m) };

        var orbits = CageOrbit.FromScans(packet.GetScans(), types).ToArray();

        // Rounds come in order of their first scan. Cage 7's fills at 0 and 30 close with its
        // weighing at 60, and cage 9's fill at 10 closes at 40. Cage 7's fill at 90 has no
        // weighing after it.
        Assert.Equal([(7, 3), (9, 2), (7, 1)], orbits.Select(a => (a.CageNumber, a.Scans.Length)));
        // The fill count equals the later scan's 60 trays, not 40 + 60.
        Assert.Equal((60, 400m, "Crate"), (orbits[0].FillCount, orbits[0].NetWeight, orbits[0].TrayContainerName));
        Assert.Equal((50, 300m), (orbits[1].FillCount, orbits[1].NetWeight));
        // The open round has no net weight, so only 400 + 300 = 700 counts toward the period
        // total.
        Assert.True(orbits[2].IsOpen);
        Assert.Null(orbits[2].NetWeight);
        Assert.Equal(700m, orbits.Sum(a => a.NetWeight ?? 0));
    }
}

public class SaleTotalsTests
{
    static Pallet Pallet(params PalletTray[] trays)
        => new(null, 101, Guid.NewGuid(), DateTimeOffset.Now, "PACK", "Sam", null, null, "W", DateTime.Today, null, null, null, null, trays, null);

    static PalletTray Tray(int count, decimal? price)
        => new(null, Guid.NewGuid(), 3, Guid.NewGuid(), "L", "Firsts", count, price, null, null);

    [Fact]
    public void ChargesComeOffTheGrossAndPaymentsOffTheNet()
    {
        var sale = new Sale("farm", 12, Guid.NewGuid(), DateTimeOffset.Now, DateTimeOffset.Now, "a", "a", 1, 5, "PO", DateTime.Today,
            6, "INV", [Pallet(Tray(10, 30m), Tray(5, null)), Pallet(Tray(20, 25m))], "", DateTime.Today, null, null, null, false,
            [new SaleCharge(Guid.NewGuid(), null, 12, 6, "Commission", 80m, true)], null, null, 12,
            [new SalePayment(null, 12, DateTime.Today, 500m, "", DateTimeOffset.Now)]);

        // Trays number 10 + 5 + 20 = 35 over 2 pallets, and the 5 without a price are counted as
        // unpriced.
        Assert.Equal((2, 35, 5), (sale.PalletCount, sale.TrayCount, sale.UnpricedTrays));
        // Gross is 10 × 30 + 20 × 25 = 800, with the unpriced trays adding nothing; the 80
        // commission leaves 720.
        Assert.Equal((800m, 80m, 720m), (sale.SalesGross, sale.TotalCharges, sale.SalesNet));
        // The 500 payment leaves 720 − 500 = 220 owing.
        Assert.Equal((500m, 220m), (sale.AmountPaid, sale.AmountOwing));
    }
}
