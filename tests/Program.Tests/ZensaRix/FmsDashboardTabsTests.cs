/*
 * Renders the dashboard's picking sessions, resources, history and overview components with bUnit,
 * wired to the program's FMS adapters, and checks what each shows from records seeded into the
 * farm API's lists. StartAsync empties four seed lists and seeds one finished pick session with
 * two pickers plus one ongoing light session. It then gives FmsBlazorHostState the API client and
 * two web queries, and registers the adapters in the test context's services. Each test renders a
 * component, polls its markup for a status line, and then reads rows or cells. The context and the
 * API session are disposed at the end of each test.
 */
using System.Text.Json.Nodes;
using Bunit;
using Microsoft.Extensions.DependencyInjection;
using Newtonsoft.Json;
using NorraRel.Farm.Components.Picking;
using NorraRel.Farm.Pages;
using NorraRel.Farm.Contracts;
using NorraRel.Farm.Registration;
using NorraRel.Services;
using Talredex.Central;
using Xunit;
using Yummy.App;
using Yummy.Client.Agronomy;
using Yummy.Client.Performance;
using Organisation = Yummy.Central.Organisation;
using Yummy.Performance;
using Yummy.Picking;
using Yummy.Work;
using ZensaRix.Blazor;

namespace Program.Tests;

/// <summary>
/// The dashboard's tabs rendered with the program's own adapters, registered as Program.cs
/// registers them, over the farm API stand-in: yesterday's picking session with two pickers on
/// one 8-hour day, Picker 1 at 10 kg/h and Picker 2 at 20 kg/h, and today's ongoing session of
/// three workers, in place of the seeded sessions, pay-bys, pick rates and weigh-ins.
/// </summary>
public class FmsDashboardTabsTests
{
    private static readonly OrgSumm Farm = new("BERRY1", "Berry Farm", "B1", "FarmDb");
    /// <summary>
    /// Midnight yesterday is the base for every pick event and timesheet time. This leaves today to
    /// the ongoing light session.
    /// </summary>
    private static readonly DateTime Day = DateTime.Today.AddDays(-1);

    private static async Task<(FarmApiSession Api, BunitContext Context)> StartAsync()
    {
        var api = await FarmApiSession.StartAsync();
        // The lists are emptied first, so the counts the tests wait for come only from records
        // added here and within each test.
        foreach (var list in new[] { "performanceSessions", "payBys", "pickRates", "weighIns" }) api.StandIns.Api.Seed(list).Clear();
        // Session 5 runs from 8:00 to 16:00 with one strawberry unit counted in kg. Its "Home
        // farm" text is the cell the sessions test clicks to select it.
        var session = new PickSession(5, "Block 3 strawberries", Day, "S", "Strawberries", 1, "Home farm", 2, "Picking", null, "",
            [new PickSessionStatsUnit(1, "Strawberry", "", [new PayVariantQuantity(0, "kg", 0)], "Tray", "Punnet", false, 0, 2m, 0)],
            2, new DateTimeOffset(Day.AddHours(8)), new DateTimeOffset(Day.AddHours(16)), false, "award", WorkSourceTable.PickRecord);
        // Both pickers fill the same eight buckets, so only weight separates them: 8 × 10 = 80 kg
        // and 8 × 20 = 160 kg over the 8-hour timesheet give 10 and 20 kg/h.
        Seed(api, "performanceSessions", new { kind = "pick", session, workers = new[] { Picker(1, 10m), Picker(2, 20m) } });
        // This session started two hours ago and has no end, so it is the one the overview reports
        // as active. The 3 it carries is the value the overview's second metric is expected to
        // show.
        Seed(api, "performanceSessions", new { kind = "light", workers = Array.Empty<object>(), session = new LightSession(9, "Picking", DateTime.Today, "S", "Strawberries", 1, "Home farm", 2, "Picking", "BERRY1", 3,
            DateTimeOffset.Now.AddHours(-2), null, true, null, WorkSourceTable.PickRecord) });

        var hostState = new FmsBlazorHostState();
        var org = new Organisation("B1", "BERRY1", "", "Berry Farm", null!, null!, null!, "", 7, null!, [], "");
        // The host state gets the organisation, the API client and the light-session and
        // production web queries; every other slot is null.
        hostState.SetFarm(new FarmAppSettings(org, null!, null!, "", "", null!, null!, "", api.Logger, null!, null!), api.Client,
            new LightSessionWebQuery(api.Client), new ProductionWebQuery(api.Client), null!, null!, null!, null!, null!, null!, null!, null!, null!, null!, null!, null);

        var context = NorraRelTestHost.Create(new TestWorkspaceSession { IsSignedIn = true }, Farm);
        context.Services.AddNorraRelFarmModule();
        context.Services.AddSingleton(hostState);
        context.Services.AddSingleton<Yummy.Logging.ILoggerFacade>(api.Logger);
        // These adapters are registered against the interfaces the components inject, so rendering
        // reads the seeded lists through the API client.
        context.Services.AddSingleton<IPickingSessionsPageQuery, FmsPickingSessionsPageQuery>();
        context.Services.AddSingleton<IPickingResourcesPageQuery, FmsPickingResourcesPageQuery>();
        context.Services.AddSingleton<IPickingHistoryCache, FmsPickingHistoryCache>();
        // The snapshot disk cache keeps its files in the directory that holds the session's
        // database file.
        context.Services.AddSingleton<IFmsDashboardSnapshotDiskCache>(sp => new FmsDashboardSnapshotDiskCache(Path.GetDirectoryName(api.DbPath)!, api.Logger));
        context.Services.AddSingleton<FmsFarmOperationsDashboardQuery>();
        // The interface resolves to the same singleton as the concrete type, so either request
        // gets one instance with one state.
        context.Services.AddSingleton<IFarmOperationsDashboardQuery>(sp => sp.GetRequiredService<FmsFarmOperationsDashboardQuery>());
        // Resolving a service builds the context's provider, so this line comes after every
        // registration.
        context.Services.GetRequiredService<OrganisationSelectionState>().Select(Farm);
        return (api, context);
    }

    /// <summary>A bucket an hour from 9 to 16 on an 8-to-16 timesheet.</summary>
    private static PerfPicker Picker(int employeeId, decimal kgsPerBucket)
    {
        // Event h of 1..8 is timed at 8 + h o'clock, so buckets land from 9:00 to 16:00. Its id,
        // employeeId × 100 + h, stays unique across pickers; picker 2 gets 201..208.
        var events = Enumerable.Range(1, 8)
            .Select(h => new PickEventRecord(employeeId * 100 + h, Day.AddHours(8 + h), 7, "FIELD-1", "Strawberry", "", kgsPerBucket, 1, 4, false))
            .ToArray();
        // The unit's kg quantity is the sum of the events' kilograms, so it agrees with them: 80
        // for picker 1 and 160 for picker 2.
        return new PerfPicker(employeeId, $"Picker {employeeId}", 2, null, "Farm Co",
            [new PerfWorkerUnit(1, "Strawberry", [new PayVariantQuantity(0, "kg", events.Sum(e => e.KgsPicked))], 0, 2m)],
            events, [new WorkerTime(employeeId, Day.AddHours(8), Day.AddHours(16), 0m, true, true, true)],
            25m, "C", 0, 0, 100, true, true);
    }

    /// <summary>Adds a record to a seed list, in the JSON the program's web client reads.</summary>
    private static void Seed(FarmApiSession api, string list, object value) =>
        api.StandIns.Api.Seed(list).Add(JsonNode.Parse(JsonConvert.SerializeObject(value, Yummy.Serialisation.Utils.JsonSettings)));

    [Fact]
    public async Task Sessions_ListsTheRangesSessionsAndTheSelectedSessionsPickersFastestFirst()
    {
        var (api, context) = await StartAsync();
        // Await-using disposes in reverse order, so the context goes before the API session.
        await using var _ = api;
        await using var __ = context;

        var page = context.Render<PickingSessionsContent>();
        // The data arrives after the first render, so the markup is polled until the load status
        // appears.
        page.WaitForAssertion(() => Assert.Contains("Loaded 1 Picking sessions.", page.Markup));
        // Clicking the session's row selects it and starts loading its pickers.
        page.FindAll("tr").Single(row => row.TextContent.Contains("Home farm")).Click();

        // One row per seeded picker.
        page.WaitForAssertion(() => Assert.Contains("Loaded 2 picker performance rows.", page.Markup));
        var pickers = page.Find(".picker-list-panel").QuerySelectorAll("tbody tr").Select(row => row.TextContent).ToList();
        Assert.Equal(2, pickers.Count);
        // Picker 2 at 20 kg/h comes before picker 1 at 10 kg/h, so rows are ordered by rate,
        // highest first.
        Assert.StartsWith("Picker 2", pickers[0].Trim());
        Assert.Contains("20", pickers[0]);
    }

    [Fact]
    public async Task Resources_ListsThePayBysTheSeasonsPickRatesAndTodaysWeighIns()
    {
        var (api, context) = await StartAsync();
        await using var _ = api;
        await using var __ = context;
        Seed(api, "payBys", (Id: 1, Description: "Kilograms", ActivityId: 2, Activity: "Picking"));
        Seed(api, "pickRates", new DailyPickRate(DateTime.Today, "S", 1, 420m, 40m));
        Seed(api, "weighIns", new PickingWeighInStats(1, DateTime.Today.AddHours(10), "Strawberry", 24f, 22.5f, 9, "Shed", 3));

        var page = context.Render<PickingResourcesContent>();
        // All three lists load, and the pay-by grid is the one shown before the select changes.
        page.WaitForAssertion(() => Assert.Contains("Loaded 3 resource lists.", page.Markup));
        Assert.Contains("Kilograms", page.Find(".resource-grid").TextContent);

        // Each switch of the select redraws the grid asynchronously, so the next assertion waits
        // for it.
        page.Find("select").Change("pick-rates");
        // 10.5 equals 420 / 40 from the seeded pick rate.
        page.WaitForAssertion(() => Assert.Contains("10.5", page.Find(".resource-grid tbody").TextContent));
        page.Find("select").Change("weigh-ins");
        // 2.5 equals 24 − 22.5 from the seeded weigh-in.
        page.WaitForAssertion(() => Assert.Contains("2.5", page.Find(".resource-grid tbody").TextContent));
    }

    [Fact]
    public async Task History_SyncsTheSeasonThenReportsRankingsAndTrendsFromWhatItHolds()
    {
        var (api, context) = await StartAsync();
        await using var _ = api;
        await using var __ = context;

        var sync = context.Render<PickingHistorySyncContent>();
        // The sync button is pressed only once the component reports it is idle.
        sync.WaitForAssertion(() => Assert.Contains("Available", sync.Markup));
        sync.FindAll("button").Single(button => button.TextContent == "Start Sync").Click();
        // The sync reads the session together with its pickers over the API. The longer wait
        // allows for that round trip.
        sync.WaitForAssertion(() => Assert.Contains("1 of 1 sessions held with their pickers.", sync.Markup), TimeSpan.FromSeconds(10));

        var reports = context.Render<PickingHistoryReportsContent>();
        // The reports read only what the sync stored: the two pickers of session 5.
        reports.WaitForAssertion(() => Assert.Contains("2 pickers, 2 rows", reports.Markup));
        var rows = reports.Find(".picking-history-rankings").QuerySelectorAll("tbody tr").Select(row => row.QuerySelectorAll("td").Select(cell => cell.TextContent).ToList()).ToList();
        // Rankings run from highest rate to lowest, and the rate sits in the third cell: 20 for
        // picker 2 and 10 for picker 1.
        Assert.Equal(["Picker 2", "Picker 1"], rows.Select(cells => cells[0]));
        Assert.Contains("20", rows[0][2]);
        Assert.Contains("10", rows[1][2]);
    }

    [Fact]
    public async Task Overview_ShowsTheAssembledSnapshotOnceTheRefreshEnds()
    {
        var (api, context) = await StartAsync();
        await using var _ = api;
        await using var __ = context;

        var overview = context.Render<HomeOverview>();
        // While the snapshot refresh runs, the overview shows its assembling notice first.
        overview.WaitForAssertion(() => Assert.Contains("Dashboard assembling", overview.Markup));

        // Once the refresh ends, the metrics count the ongoing light session as active.
        overview.WaitForAssertion(() => Assert.Contains("1 active", overview.Find(".home-overview-metrics").TextContent), TimeSpan.FromSeconds(10));
        // The second metric is expected to carry the 3 seeded with the light session.
        Assert.Contains("3", overview.FindAll(".home-overview-metric strong")[1].TextContent);
        Assert.DoesNotContain("Dashboard assembling", overview.Markup);
    }

    [Fact]
    public async Task History_AFailedReadEndsTheSyncSoItCanBeStartedAgain()
    {
        var (api, context) = await StartAsync();
        await using var _ = api;
        await using var __ = context;
        // With the API stopped, every read the cache makes fails.
        await api.StandIns.StopApiAsync();

        var cache = context.Services.GetRequiredService<IPickingHistoryCache>();
        var day = DateOnly.FromDateTime(Day);
        // The failed read surfaces as an exception from StartSyncAsync rather than as a status.
        await Assert.ThrowsAnyAsync<Exception>(() => cache.StartSyncAsync(Farm, day, day, new PickingHistorySyncOptions(IncludePerfSessions: true)));

        // Even after the failure the status is not running, so a new sync can start. It has a
        // last-synced time and holds no sessions.
        var status = await cache.GetStatusAsync(Farm, day, day);
        Assert.False(status.IsSyncRunning);
        Assert.NotNull(status.LastSyncedAt);
        Assert.Equal(0, status.TotalSessions);
    }
}
