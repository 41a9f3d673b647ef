/*
 * Checks the Performance rules on small hand-built data. Packed trays are summarised per scan, and
 * active punnet types are ordered. A typed unit rate is parsed and announced. A packer's punnet
 * balance is carried between days and closed on absence. Picker days are built from weigh-ins and
 * clock times. Punnet and Tray fill the long record constructors with fixed values so that each
 * test varies only the id, weight, scan time or type it needs.
 */
using Xunit;
using Yummy.List;
using Yummy.Packing;
using Yummy.Packing.PunnetIssue;
using Yummy.Performance;
using Yummy.Picking;
using Yummy.Agronomy;
using Yummy.Contractors;
using Yummy.Employees;
using ZensaRix.Performance;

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
        // The trays come out of order, with two times and three punnet types. Type 9 has no
        // PunnetType in the list.
        var trays = new[] { Tray(t0.AddMinutes(5), 1), Tray(t0, 2), Tray(t0, 2), Tray(t0, 1), Tray(t0.AddMinutes(5), 9) };

        var summaries = PackedScanSummary.Summarise(trays, [Punnet(1, "250g", 250), Punnet(2, "500g", 500)]).ToArray();

        // The expected order is by scan time first, then by each type's first appearance within
        // that time, so 500g comes before 250g at t0. A type with no match is shown as "#9".
        Assert.Equal([new(t0, "500g", 2), new(t0, "250g", 1), new(t0.AddMinutes(5), "250g", 1), new(t0.AddMinutes(5), "#9", 1)], summaries);
    }

    [Fact]
    public void ActivePunnetTypesAreThoseWithEventsLighterFirst()
    {
        PackingPunnet Issue(int punnetTypeId) => new(Guid.NewGuid(), 5, new DateTime(2025, 3, 5), "u", punnetTypeId, 10, false, false, 2);
        var types = new[] { Punnet(1, "b 500g", 500), Punnet(2, "a 250g", 250), Punnet(3, "unused", 100), Punnet(4, "a 500g", 500) };

        // Type 1 is issued twice but listed once, and type 3 has no issues so it is left out. The
        // 250 g type comes first. The two 500 g types come out as "a 500g" before "b 500g".
        var active = PissuTools.FindActivePunnetTypes(types, [Issue(1), Issue(4), Issue(2), Issue(1)]);

        Assert.Equal([2, 4, 1], active.Select(p => p.PunnetTypeId));
    }

    [Fact]
    public void TypedUnitRateSetsTheRateAndAnnouncesItWhileUnreadableTextClearsIt()
    {
        var unit = new WorkSessionUnitVM(new WorkSessionUnit(3, "Strawberries", [new PayVariantQuantity(1, "tray", 40m)], 1, null));
        var changed = new List<decimal?>();
        unit.RateChanged.Subscribe(u => changed.Add(u.Rate));

        // Cost is 2.5 × the 40 trays = 100, and the input is reformatted to two decimals.
        unit.RateInput = "2.5";
        Assert.Equal((2.5m, 100m, "2.50"), (unit.Rate, unit.Cost, unit.RateInput));

        unit.RateInput = "abc";
        Assert.Null(unit.Rate);
        // Each change is announced once: the parsed rate, then null for text that cannot be read.
        Assert.Equal([2.5m, null], changed);
    }

    [Fact]
    public void PackerDayCarriesThePreviousClosingOverAndAnAbsentPackerClosesAtWhatTheyHold()
    {
        var day = new DateTime(2025, 3, 5);
        var punnets = new[] { Punnet(1, "250g", 250) };
        PackingPunnet Event(DateTime at, int qty, bool balance, bool open) => new(Guid.NewGuid(), 7, at, "u", 1, qty, balance, open, 2);
        // The balance event at 23:00 the day before sets the opening at 30. Adding the 100 issued
        // gives 130 packed before any closing.
        var packer = PackerPunnetIssueDay.FromEvents(punnets, [Event(day.AddHours(8), 100, false, false)],
            [Event(day.AddDays(-1).AddHours(23), 30, true, false)], [], "u", "PC", "ORG", 2).Single();
        Assert.Equal((30, 100, 130), (packer.Openings[0].Count, packer.Issues[0].Count, packer.Packed[0].Count));

        var envelopes = new List<Yummy.Types.IEnvelope<Yummy.Types.IYummyEvent>>();
        packer.Changed.Subscribe(envelopes.Add);
        // Marking absent closes at the 130 held, drops packed to 0 and emits one balance-closed
        // event.
        Assert.True(packer.MarkAsAbsent().Success);

        Assert.Equal((130, 0), (packer.Closings[0].Count, packer.Packed[0].Count));
        var closed = Assert.IsType<PunnetBalanceClosedEvent>(Assert.Single(envelopes).GetMessage());
        Assert.Equal((7, 130), (closed.EmployeeId, closed.Quantity));
    }

    [Fact]
    public void PickerDaysFromWeighInsTotalEachUnitByFieldKeepRubbishApartAndTakeLunchOffTheClock()
    {
        var day = new DateTime(2025, 3, 5);
        PickingWeighInStats WeighIn(int employeeId, int field, float net, int trays, bool rubbish = false, int inners = 0)
            => new(employeeId, day.AddHours(9), "Strawberry", net + 1, net, trays, "S1", field, IsRubbish: rubbish) { InnerCount = inners };
        var jamie = new EmployeeSummary(7, "Jamie", "Doe", "", true, 2);

        // Picker 7 has two good weigh-ins in field 3, one in field 4 and a rubbish one in field 3.
        // Picker 9 has only inners and no clock times. The second PickerTime finishes before it
        // starts.
        var pickers = PerfPickerUnits.FromWeighIns(day,
            [WeighIn(7, 3, 10, 4), WeighIn(7, 3, 8, 3), WeighIn(7, 4, 5, 2), WeighIn(7, 3, 2, 1, rubbish: true), WeighIn(9, 3, 6, 0, inners: 12)],
            [new PickerTime(7, day.AddHours(8), day.AddHours(16.5)), new PickerTime(7, day.AddHours(17), day.AddHours(16))],
            [jamie], [Contractor.CreateEmpty(2, "Acme")], [new Field(2025, 3, null, null, null, null, null, "North")],
            [new Warning(Guid.NewGuid(), 7, day, 1, "late", null, day, "boss")]).ToDictionary(p => p.EmployeeId);

        var picker = pickers[7];
        // Field 3 takes its Field name "North", and field 4 falls back to "Field 4". Field 3 sums
        // 10 + 8 = 18 kg over 4 + 3 = 7 trays, and the rubbish weigh-in is left out.
        Assert.Equal([new PerfPickerUnit("North", "Strawberry", 18, 7, 0), new PerfPickerUnit("Field 4", "Strawberry", 5, 2, 0)], picker.PickUnits);
        // Only the first clock span counts: 8:00 to 16:30 gives 8.5 hours. The reversed span adds
        // nothing.
        Assert.Equal((jamie.DisplayName, "Acme", 1, 2m, 8.5), (picker.EmployeeName, picker.ContractorName, picker.NumWarnings, picker.RubbishWeight, picker.HoursClocked));
        // The rubbish ratio is 2 kg of rubbish over 23 kg of good fruit (18 + 5). Kgs per tray is
        // 23 kg over 9 trays.
        Assert.Equal((2m / 23, 23m / 9), (picker.RubbishRatio, picker.KgsPerTray));
        picker.SetLunch(0.5f);
        Assert.Equal(8, picker.HoursPicking);

        // With no clock time and no trays, picker 9 gets 0 hours and 0 kg per tray rather than a
        // division by zero.
        Assert.Equal((0d, 12f, 0m), (pickers[9].HoursPicking, pickers[9].InnerCount, pickers[9].KgsPerTray));
    }
}
