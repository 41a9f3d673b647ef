/*
 * Tests the picking history sync page, the reports page and the farm overview page against the
 * real farm report context query and an in-memory double of the picking history cache. Create
 * registers the doubles on the shared test host and then selects the one farm. Each test renders a
 * page, drives it through bUnit and then checks what the double recorded: sync requests, the
 * dashboard location ids asked for, or the JS download call. The double returns fixed rows, so the
 * assertions can name exact values such as the picker "Ann Lee" or the location id 5.
 */
using Bunit;
using Microsoft.Extensions.DependencyInjection;
using MiniExcelLibs;
using NorraRel.Farm.Components.Picking;
using NorraRel.Farm.Contracts;
using NorraRel.Farm.Services;
using NorraRel.Services;
using Talredex.Central;
using Xunit;
using Yummy.Types;
using static Program.Tests.FarmRulesTests;

namespace Program.Tests;

/// <summary>
/// The picking history pages over the module's report context query and a double of the host's
/// picking history cache.
/// </summary>
public class PickingHistoryTests
{
    /// <summary>
    /// The only organisation the host's organisation query returns, and the one Create selects.
    /// </summary>
    private static readonly OrgSumm Farm = new("FARM1", "Farm One", "F1", "FarmDb");

    /// <summary>
    /// Builds a context for one test with a signed-in session, a blocks query holding a single
    /// location, and the given cache double, which is a singleton so the test can inspect what the
    /// page sent it.
    /// </summary>
    private static BunitContext Create(HistoryCache cache)
    {
        var context = NorraRelTestHost.Create(new TestWorkspaceSession { IsSignedIn = true }, Farm);
        context.Services.AddSingleton<IBlocksSetupPageQuery>(new BlocksQuery(new BlocksSetupIndexSnapshot(DateTimeOffset.Now, [new BlocksSetupLocation(1, "North", 7)], [])));
        context.Services.AddScoped<IFarmReportContextQuery, FarmReportContextQuery>();
        context.Services.AddSingleton<IPickingHistoryCache>(cache);
        // Resolving a service makes bUnit build its provider, so the farm is selected only after
        // every registration above.
        context.Services.GetRequiredService<OrganisationSelectionState>().Select(Farm);
        return context;
    }

    [Fact]
    public async Task HistorySync_SyncsTheFarmsCurrentSeasonWithPerformanceSessions()
    {
        var cache = new HistoryCache();
        await using var context = Create(cache);

        var page = context.Render<PickingHistorySyncContent>();
        // WaitForAssertion retries until exactly one "Start Sync" button has rendered; Single
        // throws while there is none, so the click runs only once the page is ready.
        page.WaitForAssertion(() => page.FindAll("button").Single(button => button.TextContent == "Start Sync").Click());

        // The sync starts asynchronously, so the test waits until the double has recorded exactly
        // one request.
        page.WaitForAssertion(() => Assert.Single(cache.Syncs));
        var yesterday = DateOnly.FromDateTime(DateTime.Today).AddDays(-1);
        var (start, end, options) = cache.Syncs[0];
        // The expected range is the season that contains yesterday, from its start date up to
        // yesterday itself, not up to today.
        Assert.Equal(DateOnly.FromDateTime(YummySeason.FromDate(yesterday, 7).StartDate), start);
        Assert.Equal(yesterday, end);
        Assert.True(options.IncludePerfSessions);
    }

    [Fact]
    public async Task HistoryReports_ListsRankingsAndExportsTheRegressionAnalysisWorkbook()
    {
        var cache = new HistoryCache();
        await using var context = Create(cache);

        var page = context.Render<PickingHistoryReportsContent>();
        // The rankings come from the double's GetPickerRankingsAsync, whose only row is "Ann Lee".
        page.WaitForAssertion(() => Assert.Contains("Ann Lee", page.Find(".picking-history-rankings").TextContent));
        page.Find(".picking-history-export-analysis").Click();

        // Loose JS interop records the download call without a matching setup, so the test reads
        // the file name and the content from the call's arguments.
        page.WaitForAssertion(() => Assert.Single(context.JSInterop.Invocations["NorraRelFarmPickingResources.download"]));
        var call = context.JSInterop.Invocations["NorraRelFarmPickingResources.download"].Single();
        Assert.EndsWith(".xlsx", (string)call.Arguments[0]!);
        // The second argument is the workbook encoded as base64; it is decoded and opened to count
        // its sheets.
        using var workbook = new MemoryStream(Convert.FromBase64String((string)call.Arguments[1]!));
        Assert.Equal(12, MiniExcel.GetSheetNames(workbook).Count);
    }

    [Fact]
    public async Task FarmOverview_ShowsTheOperationalDashboardAndNarrowsToALocation()
    {
        // Every dashboard the page asks for carries one location row, id 5 "North Farm", which is
        // what the test clicks.
        var cache = new HistoryCache
        {
            Dashboard = (start, end, location) => new FarmOperationalDashboard(true, start, end, "Live.", location, "All farms", 1234m, 20m, 61.7m, 100m, 9,
                [new FarmOperationalHourlyOutput(9, 400m)], [new FarmOperationalLocationRow(5, "North Farm", 1234m, 100m, 20m, 61.7m, 9)], [], FarmOperationalConditionSummary.Empty)
        };
        await using var context = Create(cache);

        var page = context.Render<NorraRel.Farm.Pages.FarmOverview>();
        page.WaitForAssertion(() => Assert.Contains("North Farm", page.Find(".farm-location-row").TextContent));
        page.Find(".farm-location-row").Click();

        // The first load asks for all locations (null); clicking the row asks again for location
        // 5, so the recorded ids are exactly [null, 5] in that order.
        page.WaitForAssertion(() => Assert.Equal([null, 5], cache.DashboardLocations));
    }

    [Fact]
    public async Task FarmOverview_ShowsTheErrorAndNoSampleFiguresWhenTheCacheFails()
    {
        // The delegate throws while GetFarmOperationalDashboardAsync runs, so the exception
        // escapes that call before any task is returned, and the page has to catch it and show its
        // message.
        var cache = new HistoryCache { Dashboard = (_, _, _) => throw new HttpRequestException("The farm server did not answer.") };
        await using var context = Create(cache);

        var page = context.Render<NorraRel.Farm.Pages.FarmOverview>();

        page.WaitForAssertion(() => Assert.Contains("The farm dashboard could not be loaded: The farm server did not answer.", page.Markup));
        Assert.DoesNotContain("4,810", page.Markup);
    }

    /// <summary>Stands in for the host's picking history cache.</summary>
    private sealed class HistoryCache : IPickingHistoryCache
    {
        /// <summary>
        /// Each StartSyncAsync call adds its range and options here, in call order.
        /// </summary>
        public List<(DateOnly Start, DateOnly End, PickingHistorySyncOptions Options)> Syncs { get; } = [];
        /// <summary>
        /// When left null, dashboard calls fall back to FarmOperationalDashboard.Empty.
        /// </summary>
        public Func<DateOnly, DateOnly, int?, FarmOperationalDashboard>? Dashboard { get; init; }
        /// <summary>
        /// Each dashboard request adds its location id here, null included, before any dashboard is
        /// built.
        /// </summary>
        public List<int?> DashboardLocations { get; } = [];

        /// <summary>
        /// Always reports a ready cache covering exactly the requested range.
        /// </summary>
        public Task<PickingHistoryCacheStatus> GetStatusAsync(OrgSumm organisation, DateOnly startDate, DateOnly endDate, CancellationToken cancellationToken = default) =>
            Task.FromResult(new PickingHistoryCacheStatus(true, "Ready.", startDate, endDate, 10, 8, 8, 0, null));

        public Task StartSyncAsync(OrgSumm organisation, DateOnly startDate, DateOnly endDate, PickingHistorySyncOptions options, CancellationToken cancellationToken = default)
        {
            Syncs.Add((startDate, endDate, options));
            return Task.CompletedTask;
        }

        /// <summary>
        /// One trend point dated at the filter's end date, so it falls inside whatever range the
        /// page asks for.
        /// </summary>
        public Task<IReadOnlyList<PickerTrendPoint>> GetPickerTrendsAsync(OrgSumm organisation, PickingHistoryReportFilter filter, CancellationToken cancellationToken = default) =>
            Task.FromResult<IReadOnlyList<PickerTrendPoint>>([new PickerTrendPoint(filter.EndDate, 7, "Ann Lee", 20m, 18m, 10m, 30m, 15m, 18m, 22m, 3m, 19m, 18m)]);

        public Task<IReadOnlyList<PickerRankingRow>> GetPickerRankingsAsync(OrgSumm organisation, PickingHistoryReportFilter filter, CancellationToken cancellationToken = default) =>
            Task.FromResult<IReadOnlyList<PickerRankingRow>>([new PickerRankingRow(7, "Ann Lee", 4, 20m, 21m, 0.5m, 0.8m, "Improving")]);

        public Task<UnitDetailTrendSnapshot> GetUnitDetailTrendsAsync(OrgSumm organisation, PickingHistoryReportFilter filter, CancellationToken cancellationToken = default) =>
            Task.FromResult(UnitDetailTrendSnapshot.Empty);

        public Task<PickerScoreSnapshot> GetPickerScoresAsync(OrgSumm organisation, PickingHistoryReportFilter filter, CancellationToken cancellationToken = default) =>
            Task.FromResult(PickerScoreSnapshot.Empty);

        public Task<IReadOnlyList<PickerRegressionFactRow>> GetPickerRegressionFactsAsync(OrgSumm organisation, PickingHistoryReportFilter filter, CancellationToken cancellationToken = default) =>
            Task.FromResult<IReadOnlyList<PickerRegressionFactRow>>([]);

        public Task<PickerRegressionAnalysis> GetPickerRegressionAnalysisAsync(OrgSumm organisation, PickingHistoryReportFilter filter, CancellationToken cancellationToken = default) =>
            Task.FromResult(PickerRegressionAnalysis.Empty);

        public Task<FarmOperationalDashboard> GetFarmOperationalDashboardAsync(OrgSumm organisation, DateOnly startDate, DateOnly endDate, int? locationId = null, CancellationToken cancellationToken = default)
        {
            // The id is recorded first, so a request still counts when the Dashboard delegate then
            // throws.
            DashboardLocations.Add(locationId);
            return Task.FromResult(Dashboard?.Invoke(startDate, endDate, locationId) ?? FarmOperationalDashboard.Empty(startDate, endDate, "none", locationId));
        }

        /// <summary>
        /// Always returns a refresh result whose first value is false, with the requested training
        /// range passed through.
        /// </summary>
        public Task<PickerRegressionModelRefreshResult> RefreshPickerRegressionModelAsync(OrgSumm organisation, DateOnly trainingStart, DateOnly trainingEnd, CancellationToken cancellationToken = default) =>
            Task.FromResult(new PickerRegressionModelRefreshResult(false, "No.", null, trainingStart, trainingEnd, 0, 0, 0, null, null));
    }
}
