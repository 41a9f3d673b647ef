using Xunit;
using Yummy.Client;
using Yummy.Client.DataStore;
using Yummy.Client.Employees;
using Yummy.Client.Packing;
using Yummy.Client.Sync;
using Yummy.Packing;
using Yummy.Serialisation;
using Yummy.Sync;
using Yummy.Types;

namespace Program.Tests;

/// <summary>
/// A timeframe, a trackable and a sequence slave run to completion by the policy sync master
/// against the farm API stand-in, into their local stores.
/// </summary>
public class SyncSlaveJobsTests
{
    static readonly TimeSpan keep = TimeSpan.FromDays(3650);

    static PolicySyncItem Item(ISyncSlave slave, string domain, SyncShape shape) =>
        new(slave, new SyncDomainInfo(domain, slave.Title, shape, "All"), new AppSyncPolicy(domain, SyncPhase.Reference, TimeSpan.FromMinutes(5), TimeSpan.FromDays(1)));

    [Fact]
    public async Task TimeframeTrackableAndSequenceSlavesPullIntoTheirStores()
    {
        await using var api = await FarmApiSession.StartAsync();
        var pallets = new PalletDataStore(api.DbPath, Path.Combine(Path.GetDirectoryName(api.DbPath)!, "BERRY1"), api.Logger, keep);
        var palletMemory = new PalletMemoryStore(keep);
        var employees = new EmployeeDataStore(api.DbPath, api.Logger);
        var employeeMemory = new EmployeeMemoryStore();
        var trays = new SeriousDatastore<PackedTray>(api.DbPath, api.Logger, keep, a => a.PackingTrayId, a => a.PackedAt, a => a.EmployeeId);
        var trayMemory = new SeriousMemoryStore<PackedTray>(a => a.PackingTrayId, a => a.PackedAt, a => a.EmployeeId, keep);
        var master = new PolicySyncMaster(new[]
        {
            Item(new PalletSyncSlave(pallets, palletMemory, api.Client, new PalletWebQuery(api.Client), api.Logger, TimeSpan.FromDays(1), TimeSpan.FromMinutes(5), keep, "Pallets"), "pallets", SyncShape.Timeframe),
            Item(new EmployeeSyncSlave(employees, employeeMemory, api.Client, new EmployeeSummaryWebQuery(api.Client), api.Logger, TimeSpan.FromDays(1), TimeSpan.FromMinutes(5), "Employees"), "employees", SyncShape.ChangeTracking),
            Item(new PackedTraySyncSlave(trays, trayMemory, api.Client, new TrayPackingWebQuery(api.Client), api.Logger, TimeSpan.FromDays(1), TimeSpan.FromMinutes(5), keep, "Packed trays"), "packedtrays", SyncShape.Sequence),
        }, null!, api.Logger);

        var result = await master.PullAll();

        Assert.True(result.Success, result.Message);
        Assert.Equal(new int?[] { 90001, 90002 }, (await pallets.GetAllAsync()).Select(a => a.CentralNumber).OrderBy(a => a));
        Assert.Equal(2, palletMemory.Count);
        Assert.Equal(new[] { (31, true), (32, false), (33, true), (34, true) }, (await employees.GetAllAsync()).OrderBy(a => a.EmployeeId).Select(a => (a.EmployeeId, a.IsActive)));
        Assert.Equal(1207, await employees.GetSyncVersionAsync());
        Assert.Equal("Ben", employeeMemory.Get(32).FirstName);
        Assert.Equal(new int?[] { 101, 102 }, (await trays.GetAllAsync()).Select(a => a.SequenceNumber).OrderBy(a => a));
        Assert.Equal(102, await trays.GetSyncVersionAsync());
        Assert.Equal(2, trayMemory.Count);

        // The next pull asks the employee tracking status, already up to date at the seeded version.
        var next = await master.PullChanges();
        Assert.True(next.Success && next.Message == "", next.Message);
        Assert.Equal(1207, await employees.GetSyncVersionAsync());
    }
}
