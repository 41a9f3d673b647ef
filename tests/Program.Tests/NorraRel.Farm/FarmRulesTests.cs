/*
 * Checks farm rule engines on hand-built rows: the packing prediction from harvest and packing
 * days, next-period planning states for blocks, per-picker moving averages, and the report season
 * start month taken from the blocks index. Row dates are offsets from the day the test runs, so
 * the prediction tests hold on any day. Nested query doubles feed the engines fixed rows in place
 * of the host's queries.
 */
using Xunit;
using NorraRel.Farm.Charts.PickingPerformance;
using NorraRel.Farm.Contracts;
using NorraRel.Farm.Services;
using Talredex.Central;
using Talredex.Work.Activity;
using Yummy.Agronomy;
using Yummy.Packing.PunnetIssue;
using Yummy.Types;

namespace Program.Tests;

/// <summary>
/// The rules the farm pages rest on: today's packing prediction, next-period planning of blocks,
/// the picker moving average and the farm's report season.
/// </summary>
public class FarmRulesTests
{
    /// <summary>
    /// Shared organisation for every engine call; its first value matches the "FARM1" text that the
    /// Harvest and Packed rows carry.
    /// </summary>
    private static readonly OrgSumm Farm = new("FARM1", "Farm One", "F1", "FarmDb");
    /// <summary>
    /// Read anew on each use, so every row and season below is placed relative to the day the test
    /// runs.
    /// </summary>
    private static DateTime Today => DateTime.Today;

    // The season that holds today, starting in January.
    private static YummySeason Season => new(new YummyYear(Today.Year), 1);

    [Fact]
    public async Task Prediction_ScalesTodaysHarvestBySummedPackingRatio_AndLeavesRubbishOut()
    {
        // Three past days pack 80/100, 45/50 and 40/50: ratio 165 / 200 = 0.825.
        var harvest = new[] { Harvest(-1, 100m), Harvest(-2, 50m), Harvest(-3, 50m), Harvest(0, 200m), Harvest(0, 999m, rubbish: true) };
        // Today's 30 kg is reported as ActualPackedKgs but, as the expected 165 / 200 ratio shows,
        // stays out of the history.
        var packed = new[] { Packed(-1, 80m), Packed(-2, 45m), Packed(-3, 40m), Packed(0, 30m) };
        // The activity double answers null, so the prediction comes from harvest and packing rows
        // alone.
        var engine = new BasicPackingProductionPredictionEngine(new HarvestQuery(harvest), new ActivityQuery());

        var prediction = await engine.PredictTodayAsync(Farm, Season, PackingRead(packed));

        Assert.True(prediction.IsAvailable);
        Assert.Equal(200m, prediction.HarvestKgs);
        Assert.Equal(30m, prediction.ActualPackedKgs);
        Assert.Equal(165m / 200m, prediction.RecentPackingToHarvestRate);
        // The projection is today's harvest times the ratio: 200 × 0.825 = 165 kg.
        Assert.Equal(200m * 165m / 200m, prediction.ProjectedPackedKgs);
        Assert.Equal(3, prediction.SampleDayCount);
        Assert.Equal("Low", prediction.Confidence);
    }

    [Fact]
    public async Task Prediction_IsUnavailable_WithoutEnoughHistoryOrOutsideTheSeason()
    {
        // Only two past days are packed, one fewer than in the first test, so the engine declines
        // and its message mentions three.
        var harvest = new[] { Harvest(-1, 100m), Harvest(-2, 50m), Harvest(0, 200m) };
        var packed = new[] { Packed(-1, 80m), Packed(-2, 45m) };
        var engine = new BasicPackingProductionPredictionEngine(new HarvestQuery(harvest), new ActivityQuery());

        var shortHistory = await engine.PredictTodayAsync(Farm, Season, PackingRead(packed));
        // Same rows, but last year's season cannot hold today.
        var lastSeason = await engine.PredictTodayAsync(Farm, new YummySeason(new YummyYear(Today.Year - 1), 1), PackingRead(packed));
        // A null packing read is reported as not loaded rather than as short history.
        var notLoaded = await engine.PredictTodayAsync(Farm, Season, null);

        Assert.False(shortHistory.IsAvailable);
        Assert.Contains("three", shortHistory.Message);
        Assert.Equal("Today is outside the selected season.", lastSeason.Message);
        Assert.Equal("Packing production is not loaded yet.", notLoaded.Message);
    }

    [Fact]
    public void PeriodPlanning_MarksEachBlockByWhatTheTargetRangeMeets()
    {
        var cultivar = Guid.NewGuid();
        var from = new DateOnly(2025, 7, 1);
        var to = new DateOnly(2026, 7, 1);
        // Every source period spans 2025-07-01 to 2026-07-01 with one cultivar, and the
        // with-expressions change only what each case needs.
        BlocksSetupPeriod Source(int blockId) => new(blockId, from, to, "Gala", CultivarId: cultivar, Name: "B" + blockId);
        // Block 2 already has a next period from 2026-07-01 to 2027-07-01 under its current name.
        // Block 3 has an open-ended next period under another name. Block 4 differs only in its
        // fifth value, 3 instead of 0. Block 5 has an empty cultivar.
        var blocks = new[]
        {
            new BlocksSetupBlock(1, "Ready", 5, "North", 0, 0, [Source(11)]),
            new BlocksSetupBlock(2, "Exists", 5, "North", 0, 0, [Source(21), Source(22) with { EffectiveDate = to, ExpiryDate = to.AddYears(1), Name = "B21" }]),
            new BlocksSetupBlock(3, "Other", 5, "North", 0, 0, [Source(31), Source(32) with { EffectiveDate = to, ExpiryDate = null, Name = "Changed" }]),
            new BlocksSetupBlock(4, "Rows", 5, "North", 3, 0, [Source(41)]),
            new BlocksSetupBlock(5, "NoCultivar", 5, "North", 0, 0, [Source(51) with { CultivarId = Guid.Empty }]),
        };
        // Single throws unless exactly one calculated group starts on 2025-07-01.
        var group = BlocksSetupPeriodGrouping.Calculate(blocks).Single(g => g.EffectiveDate == from);
        // For this group the suggestion runs from the group's end to one year later, 2026-07-01 to
        // 2027-07-01, as asserted below.
        var (targetFrom, targetTo) = BlocksSetupPeriodPlanning.SuggestNextRange(group);

        // Keyed by block name, so the five blocks need distinct names or ToDictionary throws.
        var states = BlocksSetupPeriodPlanning
            .Preview(new BlocksSetupSnapshot(DateTimeOffset.Now, [], blocks, []), group, targetFrom, targetTo)
            .ToDictionary(candidate => candidate.Block.Name!, candidate => candidate.State);

        Assert.Equal((to, to.AddYears(1)), (targetFrom, targetTo));
        Assert.Equal(BlocksSetupPlanCandidateState.Ready, states["Ready"]);
        Assert.Equal(BlocksSetupPlanCandidateState.AlreadyExists, states["Exists"]);
        Assert.Equal(BlocksSetupPlanCandidateState.Conflict, states["Other"]);
        Assert.Equal(BlocksSetupPlanCandidateState.Structured, states["Rows"]);
        Assert.Equal(BlocksSetupPlanCandidateState.MissingReferenceData, states["NoCultivar"]);
        // A range ending on 2026-07-01 does not overlap one starting that day, so the end is
        // treated as exclusive here.
        Assert.False(BlocksSetupPeriodPlanning.RangesOverlap(from, to, to, null));
        // A null end leaves the range open, so it reaches the one-day range that starts on
        // 2026-07-01.
        Assert.True(BlocksSetupPeriodPlanning.RangesOverlap(from, null, to, to.AddDays(1)));
    }

    [Fact]
    public void MovingAverage_SmoothsEachPickerSeparately()
    {
        var start = new DateTime(2026, 1, 5, 8, 0, 0);
        var points = new[]
        {
            new PickerPerformancePoint(1, "Ann", start, 10m, 10m),
            new PickerPerformancePoint(2, "Bob", start, 50m, 50m),
            new PickerPerformancePoint(1, "Ann", start.AddHours(1), 20m, 20m),
            new PickerPerformancePoint(1, "Ann", start.AddHours(2), 30m, 60m),
        };

        // Window 2 averages each picker's current and previous value taken from the last
        // constructor argument. Ann gives 10, then (10 + 20) / 2 = 15, then (20 + 60) / 2 = 40,
        // not using the 30. Bob, alone, stays at 50.
        var smoothed = PickingPerformanceAnalytics.MovingAverage(points, 2);
        var raw = PickingPerformanceAnalytics.MovingAverage(points, 1);

        Assert.Equal(new[] { 10m, 15m, 40m, 50m }, smoothed.Select(point => point.KgsPerHour));
        // With smoothing, the points come back grouped by picker, Ann before Bob.
        Assert.Equal(new[] { "Ann", "Ann", "Ann", "Bob" }, smoothed.Select(point => point.EmployeeName));
        // Window 1 returns the raw last values in input order, with Ann's and Bob's points
        // interleaved.
        Assert.Equal(new[] { 10m, 50m, 20m, 60m }, raw.Select(point => point.KgsPerHour));
    }

    [Fact]
    public async Task ReportContext_TakesTheSeasonStartFromTheSuggestedBlocksLocation()
    {
        // The locations carry 3 and 7 as their last value, and the suggested location 2 selects
        // South.
        var blocks = new BlocksQuery(new BlocksSetupIndexSnapshot(DateTimeOffset.Now,
            [new BlocksSetupLocation(1, "North", 3), new BlocksSetupLocation(2, "South", 7)], [], SuggestedLocationId: 2));
        var query = new FarmReportContextQuery(blocks);

        // The suggested location's 7 becomes the season start month.
        Assert.Equal(7, (await query.GetAsync(Farm, DateOnly.FromDateTime(Today))).SeasonStartMonth);
        Assert.Equal(FarmReportContext.Default, await query.GetAsync(null!, DateOnly.FromDateTime(Today)));
        // With an empty index swapped in, the month falls back to 1.
        blocks.Index = BlocksSetupIndexSnapshot.Empty("none");
        Assert.Equal(1, (await query.GetAsync(Farm, DateOnly.FromDateTime(Today))).SeasonStartMonth);
    }

    /// <summary>
    /// One harvest row on today plus the offset; only the date, kilograms and rubbish flag vary
    /// between calls.
    /// </summary>
    internal static BlockUnitProductionDay Harvest(int dayOffset, decimal kgs, bool rubbish = false) =>
        new(Today.AddDays(dayOffset), 0, "FARM1", 5, "North", 1, "Block 1", 1, Guid.Empty, "Gala", "GEN", "General", 1, "Punnet", "250g", "tray", rubbish, kgs, 0, 0, 0);

    /// <summary>
    /// One packing row whose quantity columns are all derived from kgs; the employee and unit can
    /// be varied.
    /// </summary>
    internal static PunnetPackingSeasonPerformanceDay Packed(int dayOffset, decimal kgs, int employeeId = 1, string unit = "Punnet") =>
        new(Today.AddDays(dayOffset), 0, "FARM1", "GEN", "General", 5, "North", 1, "Packing", 9, "Shed", employeeId, "Packer " + employeeId, 3, "Labour Co", null,
            1, unit, "250g", "tray", "punnet", kgs, kgs / 2, kgs * 4, "kg", kgs, 1m, 2m, 0m, null);

    /// <summary>
    /// Wraps the rows in one warm-recent band from the season start to today, the form the
    /// prediction engine takes as its packing input.
    /// </summary>
    internal static PunnetPackingSeasonPerformanceWindowRead PackingRead(IEnumerable<PunnetPackingSeasonPerformanceDay> rows) =>
        new(Season.StartDate, Season.EndDate, DateTimeOffset.Now, null!, new PunnetPackingSeasonPerformanceWindowBand(SeasonWindowBandKind.WarmRecent, Season.StartDate, Today, DateTimeOffset.Now, rows), null!);

    /// <summary>Stands in for the host's harvest season query (FmsHarvestProductionSeasonQuery).</summary>
    internal sealed class HarvestQuery(IEnumerable<BlockUnitProductionDay> rows) : IHarvestProductionSeasonQuery
    {
        /// <summary>
        /// Returns every given row for any organisation, in one warm-recent band from the requested
        /// season's start to today.
        /// </summary>
        public Task<BlockUnitProductionSeasonWindowRead?> GetBlockUnitHarvestSeasonWindowAsync(OrgSumm organisation, YummySeason season, CancellationToken cancellationToken = default) =>
            Task.FromResult<BlockUnitProductionSeasonWindowRead?>(new BlockUnitProductionSeasonWindowRead(season.StartDate, season.EndDate, DateTimeOffset.Now, null!,
                new BlockUnitProductionSeasonWindowBand(SeasonWindowBandKind.WarmRecent, season.StartDate, Today, DateTimeOffset.Now, rows), null!));
    }

    /// <summary>Stands in for the host's prediction activity query: no activity today.</summary>
    internal sealed class ActivityQuery : IProductionPredictionActivityQuery
    {
        public Task<WorkActivitySnapshot?> GetActivityAsync(OrgSumm organisation, DateOnly startDate, DateOnly endDate, CancellationToken cancellationToken = default) =>
            Task.FromResult<WorkActivitySnapshot?>(null);
    }

    /// <summary>Stands in for the host's FmsBlocksSetupPageQuery.</summary>
    internal sealed class BlocksQuery(BlocksSetupIndexSnapshot index) : IBlocksSetupPageQuery
    {
        /// <summary>
        /// Settable, so a test can swap the index between calls on the same query object.
        /// </summary>
        public BlocksSetupIndexSnapshot Index { get; set; } = index;
        public BlocksSetupGroupSnapshot? Group { get; set; }
        public int Invalidations { get; private set; }

        public Task<BlocksSetupIndexSnapshot> GetIndexAsync(OrgSumm organisation, DateOnly asAtDate, CancellationToken cancellationToken = default) => Task.FromResult(Index);

        public Task<BlocksSetupGroupSnapshot?> GetGroupAsync(OrgSumm organisation, string groupKey, DateOnly asAtDate, bool includeHistory = false, CancellationToken cancellationToken = default) => Task.FromResult(Group);

        public Task<BlocksSetupBlock?> GetHistoryAsync(OrgSumm organisation, int fieldNumber, DateOnly asAtDate, CancellationToken cancellationToken = default) => Task.FromResult<BlocksSetupBlock?>(null);

        public void Invalidate() => Invalidations++;
    }
}
