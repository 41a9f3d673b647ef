/*
 * Tests how PickSessionCruncher ranks pickers in a session and how contractor crews' sessions
 * merge into one daily session. Pickers are built with hourly pick events on an 8-to-16 timesheet,
 * attached to a session, and wrapped in award pay. Both the static LoadSession and an instance
 * Load are exercised. The instance tests gate each list query on a TaskCompletionSource, so the
 * test decides when each list arrives.
 */
using Xunit;
using Yummy.Agronomy;
using Yummy.Central;
using Yummy.Contractors;
using Yummy.Employees;
using Yummy.List;
using Yummy.Performance;
using Yummy.Picking;
using Yummy.Picking.Crunch;
using Yummy.Work;

namespace Program.Tests;

public class PickSessionCruncherTests
{
    static readonly DateTime Day = new(2026, 3, 2);

    /// <summary>
    /// A session with no contractor, one strawberry unit paid by variant 0 at a rate of 2, and an
    /// 8:00 to 16:00 window on Day.
    /// </summary>
    static PickSession Session() => new(5, "Block 3 strawberries", Day, "S", "Strawberries", 1, "Home farm", 2, "Picking", null, "",
        [new PickSessionStatsUnit(1, "Strawberry", "", [new PayVariantQuantity(0, "kg", 0)], "Tray", "Punnet", false, 0, 2m, 0)],
        2, new DateTimeOffset(Day.AddHours(8)), new DateTimeOffset(Day.AddHours(16)), false, "award", WorkSourceTable.Aggregate);

    /// <summary>
    /// Each picker gets eight buckets of kgsPerBucket, so a picker's total is 8 × kgsPerBucket: 80
    /// kg for 10 and 160 kg for 20.
    /// </summary>
    static PerfWorkerPay Picker(PickSession session, int employeeId, decimal kgsPerBucket)
    {
        // A bucket every hour from 9 to 16, on an 8-to-16 timesheet.
        var events = Enumerable.Range(1, 8)
            .Select(h => new PickEventRecord(employeeId * 100 + h, Day.AddHours(8 + h), 7, "FIELD-1", "Strawberry", "", kgsPerBucket, 1, 4, false))
            .ToArray();
        // Event ids are employeeId × 100 + hour, so pickers 1 and 2 get the separate ranges
        // 101–108 and 201–208.
        var picker = new PerfPicker(employeeId, $"Picker {employeeId}", 2, null, "Farm Co",
            [new PerfWorkerUnit(1, "Strawberry", [new PayVariantQuantity(0, "kg", events.Sum(e => e.KgsPicked))], 0, 2m)],
            events, [new WorkerTime(employeeId, Day.AddHours(8), Day.AddHours(16), 0m, true, true, true)],
            25m, "C", 0, 0, 100, true, true);
        // The picker is attached to the session before PerfWorkerPay is built from it.
        picker.SetSession(session);
        return new PerfWorkerPay(picker, new HortAward2022(25m, HortAward2022.RateHandlingModes.StraightRates, null!));
    }

    [Fact]
    public void SessionStatsRankPickersAgainstTheHourWeightedAverage()
    {
        var session = Session();
        var org = new Organisation("F", "farm", "", "Farm", null!, null!, null!, "", 7, null!, [], "");
        var pays = new[] { Picker(session, 1, 10m), Picker(session, 2, 20m) };

        var result = PickSessionCruncher.LoadSession(org, session, pays, [], [], [], [], [], DateTimeOffset.Now);

        Assert.True(result.Success, result.Message);
        var stats = result.Result!;
        // Per-picker stats come back ranked best first, so picker 2 (20 kg/h) leads picker 1 (10
        // kg/h).
        Assert.Equal([2, 1], stats.PickerSessionPerfStats.Select(p => p.EmployeeId));
        // The session's own kg list keeps the input order of the pays, unlike the ranked
        // per-picker list above.
        Assert.Equal([80m, 160m], stats.SessionPerfStats.KgsPicked);
        // 80 and 160 kg over equal hours against an average of 15 kg/h: scores 2/3 and 4/3.
        var scores = stats.SessionPerfStats.PickerScores;
        // Two thirds has no exact decimal form, so both scores are rounded to six places before
        // comparing.
        Assert.Equal((0.666667m, 1.333333m), (Math.Round(scores[0], 6), Math.Round(scores[1], 6)));
    }

    [Fact]
    public async Task SecondLoadWhileTheListsAreLoadingWaitsForEveryList()
    {
        var session = Session();
        var org = new Organisation("F", "farm", "", "Farm", null!, null!, null!, "", 7, null!, [], "");
        var pays = new[] { Picker(session, 1, 10m), Picker(session, 2, 20m) };
        // Each source holds back one list query until the test completes it, which fixes the order
        // in which the lists arrive.
        var blocks = new TaskCompletionSource<IEnumerable<Block>>();
        var growers = new TaskCompletionSource<List<RunnerGrower>>();
        var cultivars = new TaskCompletionSource<IEnumerable<Cultivar>>();
        var employees = new TaskCompletionSource<IEnumerable<EmployeeSummary>>();
        var contractors = new TaskCompletionSource<IEnumerable<Contractor>>();
        var cruncher = new PickSessionCruncher(org,
            ProductionWeeksTests.Fake<IBlockQuery>.Of(("GetAll", _ => blocks.Task)),
            ProductionWeeksTests.Fake<ICultivarQuery>.Of(("GetAllAsync", _ => cultivars.Task)),
            ProductionWeeksTests.Fake<IRunnerGrowerQuery>.Of(("GetAllAsync", _ => growers.Task)),
            ProductionWeeksTests.Fake<IEmployeeQuery>.Of(("GetAllAsync", _ => employees.Task)),
            ProductionWeeksTests.Fake<IContractorQuery>.Of(("GetAllAsync", _ => contractors.Task)));

        // The blocks arrive first; the session is loaded again before the other lists arrive.
        var first = cruncher.Load(session, pays);
        blocks.SetResult([]);
        // This second Load starts after the blocks have arrived but while the other four lists are
        // still pending.
        var second = cruncher.Load(session, pays);
        growers.SetResult([]);
        cultivars.SetResult([]);
        employees.SetResult([]);
        contractors.SetResult([]);

        // Both loads must finish with the same ranking once every list has arrived, including the
        // load that began partway through.
        foreach (var result in new[] { await first, await second })
        {
            Assert.True(result.Success, result.Message);
            Assert.Equal([2, 1], result.Result!.PickerSessionPerfStats.Select(p => p.EmployeeId));
        }
    }

    /// <summary>
    /// A crew's session carries the contractor id, a crew name built from it, and an optional
    /// declared start time.
    /// </summary>
    static PickSession ContractorSession(int contractorId, PickSessionStatsUnit unit, DateTimeOffset? declaredStart = null) =>
        new(5, "Block 3 strawberries", Day, "S", "Strawberries", 1, "Home farm", 2, "Picking", contractorId, $"Crew {contractorId}",
            [unit], 3, new DateTimeOffset(Day.AddHours(8)), new DateTimeOffset(Day.AddHours(16)), false, "award", WorkSourceTable.Aggregate,
            declaredStartTime: declaredStart);

    /// <summary>
    /// Each unit carries a kg variant (0) and a tray variant (1), and payBy picks the one the rate
    /// is applied to.
    /// </summary>
    static PickSessionStatsUnit Strawberry(decimal kgs, decimal trays, int payBy, decimal rate) =>
        new(1, "Strawberry", "", [new PayVariantQuantity(0, "kg", kgs), new PayVariantQuantity(1, "Tray", trays)], "Tray", "Punnet", false, payBy, rate, 0);

    [Fact]
    public void DailySessionOfTwoCrewsStartsAtTheEarliestDeclaredStart()
    {
        // Crew 7 declares 6:30 and crew 8 declares 7:00, so the merged day is expected to start at
        // 6:30.
        var crews = new[]
        {
            ContractorSession(7, Strawberry(100m, 10m, 0, 0.5m), new DateTimeOffset(Day.AddHours(6.5))),
            ContractorSession(8, Strawberry(60m, 20m, 0, 0.5m), new DateTimeOffset(Day.AddHours(7))),
        };

        // The session the performance page shows, and the daily pick session its header reads.
        Assert.Equal(Day.AddHours(6.5), Assert.Single(WorkSessionVM.GetDailySessions(crews)).StartTime.DateTime);
        Assert.Equal(Day.AddHours(6.5), Assert.Single(PickSession.GetDailySessions(crews)).DeclaredStartTime!.Value.DateTime);
    }

    [Fact]
    public void DailySessionOfCrewsPaidOnDifferentVariantsKeepsTheirCost()
    {
        // One crew is paid 0.50 a kilo (100 kg, 50.00), the other 3.00 a tray (20 trays, 60.00).
        var crews = new[] { ContractorSession(7, Strawberry(100m, 10m, 0, 0.5m)), ContractorSession(8, Strawberry(60m, 20m, 1, 3m)) };

        var daily = Assert.Single(PickSession.GetDailySessions(crews));

        // 50.00 + 60.00 = 110.00. Pricing both crews on one variant would give 160 kg × 0.50 = 80
        // or 30 trays × 3.00 = 90 instead.
        Assert.Equal(110m, Math.Round(daily.Cost!.Value, 2));
        // Both crews pick the same unit, so the day has one merged unit, and it keeps the same
        // 110.00.
        Assert.Equal(110m, Math.Round(Assert.Single(daily.GetUnits()).Cost, 2));
    }
}
