/*
 * Builds one day's pick session plus hand-made pickers and packers with fixed hours and output. It
 * runs the pick and pack performance reporters and checks the CSV rows they write to a
 * per-instance temp folder. Each worker is tied to the session with SetSession, then wrapped with
 * a HortAward2022 award at a rate of 25 for the reporters. The culture is en-AU for each
 * instance's life because the pack totals date is day-first.
 */
using System.Globalization;
using Xunit;
using Yummy.Performance;
using Yummy.Picking;
using Yummy.Work;

namespace Program.Tests;

/// <summary>
/// The pick and pack performance sheets as 004's performance page starts them, on one day's session.
/// </summary>
public class PickPerfReportTests : IDisposable
{
    private static readonly DateTime Day = new(2026, 3, 2);
    private readonly string folder = Path.Combine(Path.GetTempPath(), "pickperf-tests-" + Guid.NewGuid().ToString("N"));
    private readonly CultureInfo culture = CultureInfo.CurrentCulture;

    public PickPerfReportTests() => CultureInfo.CurrentCulture = new CultureInfo("en-AU");

    public void Dispose()
    {
        CultureInfo.CurrentCulture = culture;
        if (Directory.Exists(folder)) Directory.Delete(folder, true);
    }

    /// <summary>
    /// When no pay variants are given, the session's single Strawberry unit gets one kg variant of
    /// zero; the session runs from 8am to 4pm.
    /// </summary>
    private static PickSession Session(params PayVariantQuantity[] variants) => new(5, "Block 3 strawberries", Day, "S", "Strawberries", 1, "Home farm", 2, "Picking", null, "",
        [new PickSessionStatsUnit(1, "Strawberry", "", variants.Length > 0 ? variants : [new PayVariantQuantity(0, "kg", 0)], "Tray", "Punnet", false, 0, 2m, 0)],
        2, new DateTimeOffset(Day.AddHours(8)), new DateTimeOffset(Day.AddHours(16)), false, "award", WorkSourceTable.Aggregate);

    private static PerfWorkerPay Picker(WorkSessionVM session, int id, string name, decimal kgsPerBucket)
    {
        // Eight events at 9:00 through 16:00, each of kgsPerBucket kilos, so the picker's kg
        // quantity is eight times that: 80 for Jane at 10, 160 for Ann at 20.
        var events = Enumerable.Range(1, 8)
            .Select(h => new PickEventRecord(id * 100 + h, Day.AddHours(8 + h), 7, "FIELD-1", "Strawberry", "", kgsPerBucket, 1, 4, false))
            .ToArray();
        var picker = new PerfPicker(id, name, 2, null, "Farm Co",
            [new PerfWorkerUnit(1, "Strawberry", [new PayVariantQuantity(0, "kg", events.Sum(e => e.KgsPicked))], 0, 2m)],
            events, [new WorkerTime(id, Day.AddHours(8), Day.AddHours(16), 0m, true, true, true)],
            25m, "C", 0, 0, 100, true, true);
        picker.SetSession(session);
        return new PerfWorkerPay(picker, new HortAward2022(25m, HortAward2022.RateHandlingModes.StraightRates, null!));
    }

    [Fact]
    public async Task Pick_totals_and_pay_sheet_has_a_row_per_picker_with_their_kgs()
    {
        var session = new WorkSessionVM([Session()]);
        var reporter = await PickPerfReporter.Create(folder, new TestLogger(), null!, null!);

        var path = await reporter.RunReport("Totals & Pay", [Picker(session, 1, "Jane Citizen", 10m), Picker(session, 2, "Ann Smith", 20m)], "pick totals.csv");

        var lines = File.ReadAllLines(path);
        // Expects at least a header and one row per picker; the failure message shows every line
        // joined by bars.
        Assert.True(lines.Length >= 3, string.Join("|", lines));
        Assert.Contains(lines, l => l.Contains("Jane Citizen") && l.Contains("80"));
        Assert.Contains(lines, l => l.Contains("Ann Smith") && l.Contains("160"));
    }

    [Fact]
    public async Task Pack_totals_sheet_has_a_row_per_packer_with_their_punnets_and_kgs()
    {
        // Variant ids 0, 1 and 2 are kg, Tray and Punnet in that order, matching the session's
        // variant list.
        PayVariantQuantity[] Variants(decimal kgs, decimal trays, decimal punnets) => [new(0, "kg", kgs), new(1, "Tray", trays), new(2, "Punnet", punnets)];
        var session = new WorkSessionVM([Session(Variants(0, 0, 0))]);
        var packer = new PerfPacker(3, "Jo Packer", 2, null, "Farm Co", [new PerfWorkerUnit(1, "Strawberry", Variants(10, 5, 40), 2, 2m)],
            [], [], [new WorkerTime(3, Day.AddHours(8), Day.AddHours(16), 0m, true, true, true)], 25m, "C", 0, 100, true, true);
        packer.SetSession(session);
        var reporter = await PackPunnetPerfReporter.Create(folder, new TestLogger());

        var path = await reporter.RunReport("Totals", [new PerfWorkerPay(packer, new HortAward2022(25m, HortAward2022.RateHandlingModes.StraightRates, null!))], "pack totals.csv");

        // Blank lines are dropped, so only header and data rows are compared.
        var lines = File.ReadAllLines(path).Where(l => l.Length > 0).ToArray();
        // The row shows 8 hours from the 8am–4pm worker time and 5 trays and 40 punnets from the
        // unit. It also shows 40 / 8 = 5 punnets an hour and the unit's 10 kg as packed kgs.
        Assert.Equal(["Date,ID,Name,Hours,Trays,Punnets,Punnets/hr,Punnets (Strawberry),Warnings,Waste kgs,Packed kgs,Employer",
            "02/03/2026,3,Jo Packer,8,5,40,5,40,0,0,10,Farm Co"], lines);
    }

    [Fact]
    public async Task Pack_history_sheet_heads_each_column_over_its_value()
    {
        // All three session variants are zero and the packer has no units, so the history row
        // comes only from its one pack event at 9:00 on Bench 1.
        var session = new WorkSessionVM([Session(new(0, "kg", 0), new(1, "Tray", 0), new(2, "Punnet", 0))]);
        var packer = new PerfPacker(3, "Jo Packer", 2, null, "Farm Co", [],
            [new PackEventRecord(1, Day.AddHours(9), 1, "Strawberry", "", "Bench 1", 10m, 40m, true, false, false)],
            [], [new WorkerTime(3, Day.AddHours(8), Day.AddHours(16), 0m, true, true, true)], 25m, "C", 0, 100, true, true);
        packer.SetSession(session);
        var reporter = await PackPunnetPerfReporter.Create(folder, new TestLogger());

        // History rows write the date as 2026-03-02 and the time separately, unlike the totals
        // sheet's culture-formatted 02/03/2026.
        var path = await reporter.RunReport("History", [new PerfWorkerPay(packer, new HortAward2022(25m, HortAward2022.RateHandlingModes.StraightRates, null!))], "pack history.csv");

        var lines = File.ReadAllLines(path).Where(l => l.Length > 0).ToArray();
        // The punnets counted are named in their own column, so the issue type and employer stay under their headings.
        Assert.Equal(["Date,Time,Station,ID,Name,Unit,Unit Detail,Count,Measurement,Type,Employer",
            "2026-03-02,09:00:00,Bench 1,3,Jo Packer,Strawberry,,40,Punnets,issue,Farm Co"], lines);
    }
}
