using System.Text.Json;
using Microsoft.Extensions.DependencyInjection;
using Talredex.Central;
using Talredex.Client;
using Talredex.Client.Work;
using Talredex.Dashboard;
using Talredex.Work.Activity;
using Xunit;
using Yummy.App;
using Yummy.Client.Agronomy;
using Yummy.Client.Performance;
using Yummy.Dashboard;
using ZensaRix.Blazor;
using Organisation = Yummy.Central.Organisation;

namespace Program.Tests;

/// <summary>
/// The Home dashboard's server reads through the program's Blazor adapters, and the activity
/// snapshot through 008's query, against the farm API stand-in's seed: today's ongoing pick
/// session, and Coast Crew's team of four with Gus Tan missing today.
/// </summary>
public class FmsDashboardServerTests
{
    private static readonly OrgSumm Farm = new("BERRY1", "Berry Farm", "B1", "FarmDb");
    private static readonly DateOnly Today = DateOnly.FromDateTime(DateTime.Today);

    private static FmsBlazorHostState HostState(FarmApiSession api)
    {
        var hostState = new FmsBlazorHostState();
        var org = new Organisation("B1", "BERRY1", "", "Berry Farm", null!, null!, null!, "", 7, null!, [], "");
        hostState.SetFarm(new FarmAppSettings(org, null!, null!, "", "", null!, null!, "", api.Logger, null!, null!), api.Client,
            new LightSessionWebQuery(api.Client), new ProductionWebQuery(api.Client), null!, null!, null!, null!, null!, null!, null!, null!, null!, null!, null!, null);
        return hostState;
    }

    [Fact]
    public async Task Snapshot_IsTheServersWithTodaysSessionsPickedKilosAndAwol()
    {
        await using var api = await FarmApiSession.StartAsync();
        var query = new FmsFarmOperationsDashboardQuery(HostState(api), new FmsDashboardSnapshotDiskCache(Path.GetDirectoryName(api.DbPath)!, api.Logger), api.Logger);

        var snapshot = await query.GetSnapshotAsync(Farm, Today);
        for (var tries = 0; snapshot.FreshnessState == DashboardFreshnessState.Assembling && tries < 50; tries++)
        {
            await Task.Delay(100);
            snapshot = await query.GetSnapshotAsync(Farm, Today);
        }

        Assert.Equal(["today-workforce", "today-picked", "activity-breakdown", "sessions", "awol"], snapshot.Tiles.Select(t => t.Id));
        var session = Assert.Single(snapshot.Tiles[3].Payload.Deserialize<FarmDashboardSessionListPayload>()!.Sessions);
        Assert.Equal(("North rows Picking", 2, true), (session.Title, session.WorkerCount, session.IsOngoing));
        Assert.Equal(130.5m, snapshot.Tiles[1].Payload.Deserialize<DashboardMetricSummaryPayload>()!.Metrics[0].Value);
        Assert.Equal(1, snapshot.Tiles[4].Payload.Deserialize<AwolTileSummaryPayload>()!.AwolCount);
    }

    [Fact]
    public async Task Awol_AMutedContractorLeavesTheSummaryUntilUnmuted()
    {
        await using var api = await FarmApiSession.StartAsync();
        var hostState = HostState(api);
        var awol = new FmsFarmAwolDashboardQuery(hostState, api.Logger);
        var rules = new FmsAwolSuppressionManagementService(hostState, api.Logger);

        Assert.Equal("Gus Tan", Assert.Single((await awol.GetSummaryAsync(Farm, Today)).Rows).WorkerName);

        Assert.True((await rules.CreateRuleAsync(Farm, new AwolCreateSuppressionRuleRequest(AwolSuppressionRuleScope.Contractor, 8, null, "Crew moved to Hill Farm", Today))).Success);
        var muted = await awol.GetSummaryAsync(Farm, Today);
        Assert.Empty(muted.Rows);
        var rule = Assert.Single(muted.ActiveSuppressionRules);
        Assert.Equal(("Coast Crew", "grower@farm.test"), (rule.ContractorName, rule.CreatedBy));
        Assert.Empty((await awol.GetSummaryAsync(Farm, Today.AddDays(-1))).ActiveSuppressionRules);

        Assert.True((await rules.UnmuteRuleAsync(Farm, rule.Id)).Success);
        Assert.Single((await awol.GetSummaryAsync(Farm, Today)).Rows);
        Assert.Equal(2, (await rules.GetPreferencesAsync(Farm)).Rules.Count(r => r.UnmutedAt is not null));
    }

    [Fact]
    public async Task Activity_AnswersEachHostsSessionsOfTheDatesAndASessionsWorkers()
    {
        await using var standIns = await TalredexStandIns.StartAsync();
        var (client, _) = await standIns.ReadyAsync();
        using var _c = client;
        var activity = new WorkActivityWebQuery(client.GetRequiredService<ApiClient>());
        var request = new WorkActivityRequest { StartDate = Today.AddDays(-3), EndDate = Today, HomeOrgCode = "BERRY1", OrganisationCodes = ["HILL2"] };

        var snapshot = (await activity.GetCachedActivityAsync(request)).Value;
        Assert.Equal([("BERRY1", 3), ("HILL2", 1)], snapshot.Hosts.Select(h => (h.Organisation.Code, h.Summary.SessionCount)));
        Assert.Equal((4, 1, 8), (snapshot.Summary.SessionCount, snapshot.Summary.ActiveSessionCount, snapshot.Summary.WorkerCount));
        var ongoing = Assert.Single(snapshot.Sessions, s => s.IsActive);

        var workers = await activity.GetSessionWorkersAsync(new WorkSessionWorkersRequest { SessionKey = ongoing.Key, HomeOrgCode = "BERRY1" });
        Assert.Equal(["Ana Lopez", "Cal Moss"], workers.Value.Workers.Select(w => w.Name));
        Assert.Empty((await activity.GetActivityAsync(request with { StartDate = Today.AddDays(-30), EndDate = Today.AddDays(-20) })).Value.Sessions);
    }
}
