using Xunit;
using Yummy.Performance;
using Yummy.Work;

namespace Program.Tests;

public class PieceRatePayTests
{
    static PerfWorker Worker(decimal kgs, decimal? rate, bool piecework = true, decimal payRateHourly = 25m, int? experience = 100)
        => new(1, "Sam", 2, null, "Farm Co",
            [new PerfWorkerUnit(1, "Strawberry", [new PayVariantQuantity(0, "kg", kgs)], 0, rate)],
            [],
            [new WorkerTime(1, new DateTime(2026, 3, 2, 8, 0, 0), new DateTime(2026, 3, 2, 16, 30, 0), 0.5m, true, true, piecework)],
            payRateHourly, "C", 0, experience, true, true);

    [Fact]
    public void WorkerSession_IsPaidThePieceRateOrTheHourlyFloor()
    {
        var award = new HortAward2022(25m, HortAward2022.RateHandlingModes.StraightRates, null!);

        // 8 hours picking 120 kg at 2.00 makes 30 an hour, above the 25 floor.
        var good = new PerfWorkerPay(Worker(120m, 2m), award);
        Assert.Equal(240m, good.Pay);
        Assert.False(good.IsFloored);
        Assert.Equal(0m, good.TopUp);

        // 80 kg makes 20 an hour, so the worker is lifted to the hourly rate.
        var slow = new PerfWorkerPay(Worker(80m, 2m), award);
        Assert.Equal(200m, slow.Pay);
        Assert.True(slow.IsFloored);
        Assert.Equal(40m, slow.TopUp);
    }

    [Fact]
    public void Award_FloorsAtEqualRatesAndPaysTimesheetsHourly()
    {
        // Piece value equal to the hourly rate counts as hourly.
        Assert.True(HortAward2022.IsPaidByTheHour(Worker(100m, 2m)));
        // A worker on an hourly timesheet is paid by the hour whatever was picked, and is not
        // counted as lifted to the floor.
        var hourly = HortAward2022.ApplyMinimumFloor(Worker(200m, 2m, piecework: false));
        Assert.Equal((false, 200m), hourly);
        // Experience below 76 leaves a worker out of rate setting.
        var award = new HortAward2022(25m, HortAward2022.RateHandlingModes.StraightRates, null!);
        Assert.Single(award.ApplyFilter([Worker(100m, 2m), Worker(100m, 2m, experience: 50)]));
    }

    [Fact]
    public void PayRates_AreScaledAndRoundedTowardZero()
    {
        var award = new HortAward2022(24m, HortAward2022.RateHandlingModes.LevelledRates, null!);
        var worker = Worker(100m, null, payRateHourly: 27m);

        award.SetPayRates(worker, [new UnitRate("strawberry", 1.33333m, 0)]);

        // 27 over 24 is 1.125, so 1.33333 becomes 1.49999625, kept as 1.4999.
        Assert.Equal(1.4999m, worker.WorkUnits[0].Rate);
        Assert.Equal(149.99m, worker.PayIfPieceRate);
    }
}
