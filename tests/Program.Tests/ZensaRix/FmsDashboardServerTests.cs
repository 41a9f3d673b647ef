using Talredex.Central;
using Xunit;
using Yummy.App;
using Yummy.Client.Agronomy;
using Yummy.Client.Performance;
using Yummy.Dashboard;
using ZensaRix.Blazor;
using Organisation = Yummy.Central.Organisation;

namespace Program.Tests;

/// <summary>
/// The Home dashboard's AWOL reads through the program's Blazor adapters, against the farm API
/// stand-in's seed: Coast Crew's team of four with Gus Tan missing today.
/// </summary>
public class FmsDashboardServerTests
{
    private static readonly OrgSumm Farm = new("BERRY1", "Berry Farm", "B1", "FarmDb");
    /// <summary>
    /// Taken from the clock, since the seeded absence is for today.
    /// </summary>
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
    public async Task Awol_AMutedContractorLeavesTheSummaryUntilUnmuted()
    {
        await using var api = await FarmApiSession.StartAsync();
        var hostState = HostState(api);
        var awol = new FmsFarmAwolDashboardQuery(hostState, api.Logger);
        var rules = new FmsAwolSuppressionManagementService(hostState, api.Logger);

        Assert.Equal("Gus Tan", Assert.Single((await awol.GetSummaryAsync(Farm, Today)).Rows).WorkerName);

        // Mutes contractor 8, Coast Crew by the assert below, from today on.
        Assert.True((await rules.CreateRuleAsync(Farm, new AwolCreateSuppressionRuleRequest(AwolSuppressionRuleScope.Contractor, 8, null, "Crew moved to Hill Farm", Today))).Success);
        var muted = await awol.GetSummaryAsync(Farm, Today);
        Assert.Empty(muted.Rows);
        var rule = Assert.Single(muted.ActiveSuppressionRules);
        Assert.Equal(("Coast Crew", "grower@farm.test"), (rule.ContractorName, rule.CreatedBy));
        // A rule starting today is not active yesterday.
        Assert.Empty((await awol.GetSummaryAsync(Farm, Today.AddDays(-1))).ActiveSuppressionRules);

        Assert.True((await rules.UnmuteRuleAsync(Farm, rule.Id)).Success);
        Assert.Single((await awol.GetSummaryAsync(Farm, Today)).Rows);
        // This rule is one of the two unmuted; the other was already in the seed, as the test only
        // ever unmutes one.
        Assert.Equal(2, (await rules.GetPreferencesAsync(Farm)).Rules.Count(r => r.UnmutedAt is not null));
    }
}
