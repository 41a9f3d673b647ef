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
/// The trackable employee slave run to completion by the policy sync master against the farm API
/// stand-in, into its local store (the timeframe and sequence slaves run in FarmAppSyncRoundTests).
/// </summary>
public class SyncSlaveJobsTests
{
    static PolicySyncItem Item(ISyncSlave slave, string domain, SyncShape shape) =>
        new(slave, new SyncDomainInfo(domain, slave.Title, shape, "All"), new AppSyncPolicy(domain, SyncPhase.Reference, TimeSpan.FromMinutes(5), TimeSpan.FromDays(1)));

    [Fact]
    public async Task TrackableSlavePullsIntoItsStore_AndNextReadsTheTrackingStatus()
    {
        await using var api = await FarmApiSession.StartAsync();
        var employees = new EmployeeDataStore(api.DbPath, api.Logger);
        var employeeMemory = new EmployeeMemoryStore();
        var master = new PolicySyncMaster(new[]
        {
            Item(new EmployeeSyncSlave(employees, employeeMemory, api.Client, new EmployeeSummaryWebQuery(api.Client), api.Logger, TimeSpan.FromDays(1), TimeSpan.FromMinutes(5), "Employees"), "employees", SyncShape.ChangeTracking),
        }, null!, api.Logger);

        var result = await master.PullAll();

        Assert.True(result.Success, result.Message);
        Assert.Equal(new[] { (31, true), (32, false), (33, true), (34, true) }, (await employees.GetAllAsync()).OrderBy(a => a.EmployeeId).Select(a => (a.EmployeeId, a.IsActive)));
        Assert.Equal(1207, await employees.GetSyncVersionAsync());
        Assert.Equal("Ben", employeeMemory.Get(32).FirstName);

        // The next pull asks the employee tracking status, already up to date at the seeded version.
        var next = await master.PullChanges();
        Assert.True(next.Success && next.Message == "", next.Message);
        Assert.Equal(1207, await employees.GetSyncVersionAsync());
    }
}
