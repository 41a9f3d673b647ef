using Xunit;
using Yummy.List;
using Yummy.Packing;
using Yummy.Packing.PunnetIssue;
using Yummy.Performance;

namespace Program.Tests;

public class PerformanceRulesTests
{
    static PunnetType Punnet(int id, string description, int weight)
        => new(id, description, "C" + id, weight, 10, false, id, null, "T", "P", null, "punnet", "tray", "STRAW");

    static PackedTray Tray(DateTime packedAt, int punnetTypeId)
        => new(Guid.NewGuid(), 5, packedAt, "SHED", punnetTypeId, null, Guid.Empty, 1, null, null, null, 2);

    [Fact]
    public void PackedTraysSummariseByScanTimeAndPunnetTypeInScanOrder()
    {
        var t0 = new DateTime(2025, 3, 5, 9, 0, 0);
        var trays = new[] { Tray(t0.AddMinutes(5), 1), Tray(t0, 2), Tray(t0, 2), Tray(t0, 1), Tray(t0.AddMinutes(5), 9) };

        var summaries = PackedScanSummary.Summarise(trays, [Punnet(1, "250g", 250), Punnet(2, "500g", 500)]).ToArray();

        Assert.Equal([new(t0, "500g", 2), new(t0, "250g", 1), new(t0.AddMinutes(5), "250g", 1), new(t0.AddMinutes(5), "#9", 1)], summaries);
    }

    [Fact]
    public void ActivePunnetTypesAreThoseWithEventsLighterFirst()
    {
        PackingPunnet Issue(int punnetTypeId) => new(Guid.NewGuid(), 5, new DateTime(2025, 3, 5), "u", punnetTypeId, 10, false, false, 2);
        var types = new[] { Punnet(1, "b 500g", 500), Punnet(2, "a 250g", 250), Punnet(3, "unused", 100), Punnet(4, "a 500g", 500) };

        var active = PissuTools.FindActivePunnetTypes(types, [Issue(1), Issue(4), Issue(2), Issue(1)]);

        Assert.Equal([2, 4, 1], active.Select(p => p.PunnetTypeId));
    }

    [Fact]
    public void TypedUnitRateSetsTheRateAndAnnouncesItWhileUnreadableTextClearsIt()
    {
        var unit = new WorkSessionUnitVM(new WorkSessionUnit(3, "Strawberries", [new PayVariantQuantity(1, "tray", 40m)], 1, null));
        var changed = new List<decimal?>();
        unit.RateChanged.Subscribe(u => changed.Add(u.Rate));

        unit.RateInput = "2.5";
        Assert.Equal((2.5m, 100m, "2.50"), (unit.Rate, unit.Cost, unit.RateInput));

        unit.RateInput = "abc";
        Assert.Null(unit.Rate);
        Assert.Equal([2.5m, null], changed);
    }

    [Fact]
    public void PackerDayCarriesThePreviousClosingOverAndAnAbsentPackerClosesAtWhatTheyHold()
    {
        var day = new DateTime(2025, 3, 5);
        var punnets = new[] { Punnet(1, "250g", 250) };
        PackingPunnet Event(DateTime at, int qty, bool balance, bool open) => new(Guid.NewGuid(), 7, at, "u", 1, qty, balance, open, 2);
        var packer = PackerPunnetIssueDay.FromEvents(punnets, [Event(day.AddHours(8), 100, false, false)],
            [Event(day.AddDays(-1).AddHours(23), 30, true, false)], [], "u", "PC", "ORG", 2).Single();
        Assert.Equal((30, 100, 130), (packer.Openings[0].Count, packer.Issues[0].Count, packer.Packed[0].Count));

        var envelopes = new List<Yummy.Types.IEnvelope<Yummy.Types.IYummyEvent>>();
        packer.Changed.Subscribe(envelopes.Add);
        Assert.True(packer.MarkAsAbsent().Success);

        Assert.Equal((130, 0), (packer.Closings[0].Count, packer.Packed[0].Count));
        var closed = Assert.IsType<PunnetBalanceClosedEvent>(Assert.Single(envelopes).GetMessage());
        Assert.Equal((7, 130), (closed.EmployeeId, closed.Quantity));
    }
}
