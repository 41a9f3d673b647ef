using Talredex.Central;
using Talredex.Dashboard;
using Xunit;
using Yummy.App;
using Yummy.Client.Agronomy;
using Yummy.Client.Performance;
using Yummy.Dashboard;
using Yummy.Sync;
using Yummy.Types;
using ZensaRix.Blazor;
using Organisation = Yummy.Central.Organisation;

namespace Program.Tests;

/// <summary>
/// The Home dashboard's AWOL reads through the program's Blazor adapters, against the farm API
/// stand-in's seed: Coast Crew's team of four with Gus Tan missing today.
/// </summary>
public class FmsDashboardServerTests
{
    /// <summary>
    /// The farm summary handed to every dashboard call.
    /// </summary>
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
    public async Task Awol_AMutedContractorLeavesTheSummaryUntilUnmuted()
    {
        await using var api = await FarmApiSession.StartAsync();
        var hostState = HostState(api);
        var awol = new FmsFarmAwolDashboardQuery(hostState, api.Logger);
        var rules = new FmsAwolSuppressionManagementService(hostState, api.Logger);

        // Before any rule exists, the one missing worker shows in the summary.
        Assert.Equal("Gus Tan", Assert.Single((await awol.GetSummaryAsync(Farm, Today)).Rows).WorkerName);

        // The rule mutes contractor 8 from today onward.
        Assert.True((await rules.CreateRuleAsync(Farm, new AwolCreateSuppressionRuleRequest(AwolSuppressionRuleScope.Contractor, 8, null, "Crew moved to Hill Farm", Today))).Success);
        var muted = await awol.GetSummaryAsync(Farm, Today);
        Assert.Empty(muted.Rows);
        // The summary lists the active rule with the contractor's name and the user who made it.
        var rule = Assert.Single(muted.ActiveSuppressionRules);
        Assert.Equal(("Coast Crew", "grower@farm.test"), (rule.ContractorName, rule.CreatedBy));
        // A day before the rule's start date, the rule is not active.
        Assert.Empty((await awol.GetSummaryAsync(Farm, Today.AddDays(-1))).ActiveSuppressionRules);

        // Unmuting brings the missing worker back into today's summary.
        Assert.True((await rules.UnmuteRuleAsync(Farm, rule.Id)).Success);
        Assert.Single((await awol.GetSummaryAsync(Farm, Today)).Rows);
        Assert.Equal(2, (await rules.GetPreferencesAsync(Farm)).Rules.Count(r => r.UnmutedAt is not null));
    }

    /// <summary>
    /// An error status marks the snapshot PartialError while ordinary syncing leaves it Fresh, yet
    /// both add the sync message.
    /// </summary>
    [Theory]
    [InlineData(SyncerStatus.Error, DashboardFreshnessState.PartialError)]
    [InlineData(SyncerStatus.Syncing, DashboardFreshnessState.Fresh)]
    public async Task Snapshot_AFailedSyncMarksTheLocalSnapshotPartialErrorAndOrdinarySyncingLeavesItFresh(SyncerStatus status, DashboardFreshnessState expected)
    {
        await using var api = await FarmApiSession.StartAsync();
        var hostState = new FmsBlazorHostState();
        var org = new Organisation("B1", "BERRY1", "", "Berry Farm", null!, null!, null!, "", 7, null!, [], "");
        // No web client is given here, and the sync master reports the status under test.
        hostState.SetFarm(new FarmAppSettings(org, null!, null!, "", "", null!, null!, "", api.Logger, null!, null!), null!,
            new LightSessionWebQuery(api.Client), new ProductionWebQuery(api.Client), null!, new SyncMaster(status), null!, null!, null!, null!, null!, null!, null!, null!, null!, null);
        var dashboard = new FmsFarmOperationsDashboardQuery(hostState, new FmsDashboardSnapshotDiskCache(Path.GetDirectoryName(api.DbPath)!, api.Logger), api.Logger);

        // Invalidating first makes the snapshot get built afresh under the current sync status
        // rather than read back from the cache.
        await dashboard.InvalidateSnapshotAsync(Farm, Today);
        var snapshot = await dashboard.GetSnapshotAsync(Farm, Today);

        Assert.Equal(expected, snapshot.FreshnessState);
        Assert.Contains(snapshot.Messages, m => m.Title == "Sync is not up to date");
    }

    /// <summary>
    /// A sync master whose only working value is the fixed status. Its pull, reset and change
    /// streams throw NotSupportedException, while KeepSyncersUpdated and StopSyncer complete at
    /// once.
    /// </summary>
    private sealed class SyncMaster(SyncerStatus status) : ISyncMaster
    {
        public SyncerStatus SyncStatus => status;
        public IEnumerable<ISyncSlave> Syncers => [];
        public Task<ResultMessage> PullAll() => throw new NotSupportedException();
        public Task<ResultMessage> PullChanges() => throw new NotSupportedException();
        public Task<ResultMessage> HardReset() => throw new NotSupportedException();
        public Task KeepSyncersUpdated() => Task.CompletedTask;
        public Task StopSyncer() => Task.CompletedTask;
        public IObservable<SyncerStatus> SyncStatusChanged => throw new NotSupportedException();
        public IObservable<(ISyncSlave Syncer, SyncerStatus Status, string Reason)> SyncStatusChangedDetailed => throw new NotSupportedException();
        public IObservable<Type> DataChanged => throw new NotSupportedException();
        public bool IsDisposed => false;
        public void Dispose() { }
    }
}
