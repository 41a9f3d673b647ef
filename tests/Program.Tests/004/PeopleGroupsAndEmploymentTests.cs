using Microsoft.Extensions.DependencyInjection;
using NorraRel.Farm.Contracts;
using Talredex.Client;
using Talredex.Client.Login;
using Xunit;
using Yummy.App;
using Yummy.Central;
using Yummy.Client.Employees;
using Yummy.Employees.Employment;
using Yummy.Employees.Groups;
using Yummy.Work.Reporting;
using ZensaRix.Blazor;

namespace Program.Tests;

/// <summary>
/// The People groups and Employment pages' adapters of 004, on the farm that FmsBlazorHostState
/// holds (the signed-in API client and commander), against the farm API stand-in.
/// </summary>
public class PeopleGroupsAndEmploymentTests
{
    static readonly DateTime Today = DateTime.Today;

    sealed record Farm(FarmApiSession Api, ServiceProvider Client, Commander Commander, FmsBlazorHostState Host) : IAsyncDisposable
    {
        public async ValueTask DisposeAsync()
        {
            await Client.DisposeAsync();
            await Api.DisposeAsync();
        }
    }

    static async Task<Farm> StartAsync()
    {
        var api = await FarmApiSession.StartAsync();
        var (client, session) = await api.StandIns.ReadyAsync();
        var commander = client.GetRequiredService<ITalredexCommanderFactory>().Create(session);
        var host = new FmsBlazorHostState();
        var org = new Organisation("B1", "BERRY1", "", "Berry Farm", null!, null!, null!, "", 7, null!, [], "");
        host.SetFarm(new FarmAppSettings(org, null!, null!, "", "", null!, null!, "", api.Logger, null!, null!), api.Client,
            null!, null!, null!, null!, null!, null!, null!, commander, null!, null!, null!, null!, null!, null);
        return new Farm(api, client, commander, host);
    }

    static async Task<int[]> MembersAsync<TRow>(Farm farm, string groupId, Dictionary<string, string>? parameters = null) where TRow : class, IPeopleGroupMember =>
        (await new FmsWebGroupSource<TRow>(groupId, farm.Host, farm.Api.Logger).ListAsync(new PeopleGroupRequest(groupId, parameters ?? []))).Rows.Select(r => r.EmployeeId).ToArray();

    [Fact]
    public async Task GroupsListTheirMembersAndCountThem()
    {
        await using var farm = await StartAsync();

        // Cal lacks a TFN too, but his contractor has no employer reporting to the ATO.
        Assert.Equal(new[] { 34 }, await MembersAsync<MissingTfnRow>(farm, "missing-tfn"));
        Assert.Equal(new[] { 34 }, await MembersAsync<NewStarterRow>(farm, "created-on", new() { ["from"] = "today-1", ["to"] = "today" }));
        Assert.Equal(new[] { 31, 33, 34 }, await MembersAsync<NewStarterRow>(farm, "created-on"));
        var badges = await new FmsWebGroupBadgeQuery(farm.Host, farm.Api.Logger).GetBadgesAsync(["created-on", "missing-super-fund", "missing-member-number", "missing-dob"]);
        Assert.Equal([1, 1, 1, 0], badges.Select(b => b.Count));
    }

    [Fact]
    public async Task GroupFixesAndFundChangesAreSavedAndLeaveTheGroups()
    {
        await using var farm = await StartAsync();
        var writer = new FmsPeopleGroupFieldWriter(farm.Host, farm.Api.Logger);
        var funds = new FmsPeopleGroupFundEditor(farm.Host, farm.Api.Logger);

        var written = await writer.WriteAsync([new(34, "tfn", "876 543 210"), new(31, "email", "ana@"), new(33, "tfn", "123456789")]);
        Assert.Equal([true, false, false], written.Select(w => w.Success));
        Assert.Empty(await MembersAsync<MissingTfnRow>(farm, "missing-tfn"));

        Assert.Equal("HOS0100AU", Assert.Single((await funds.SearchFundsAsync("host")).Funds).Usi);
        Assert.Equal(1, (await funds.SetFundAsync([31], "STA0100AU")).EmployeesUpdated);
        // Dee gets her employer's default fund; Cal's contractor has no employer to give one.
        var defaults = await funds.ApplyEmployerDefaultFundAsync([34, 33]);
        Assert.Equal(1, defaults.EmployeesUpdated);
        Assert.Contains("1 have an employer with no default fund", defaults.Message);
        Assert.Empty(await MembersAsync<MissingSuperFundRow>(farm, "missing-super-fund"));
    }

    [Fact]
    public async Task EmploymentWorkspaceShowsHostsCohortsAndPreviews()
    {
        await using var farm = await StartAsync();
        var workspace = new FmsEmploymentWorkspaceSource(farm.Host, farm.Api.Logger);

        var hill = Assert.Single((await workspace.GetHostAllocationOptionsAsync()).Hosts);
        Assert.Equal(("HILL2", 1, 1), (hill.OrganisationCode, hill.AllocatedWorkerCount, hill.HomeGapCount));
        Assert.Equal("Eli (Eli Grant)", Assert.Single((await workspace.ScanHomeGapsAsync("HILL2", Today.AddDays(-7))).Employees).DisplayName);
        var cohort = new HostAllocationCohortRequest(Today.AddDays(-7), [], false, true, true, "HILL2");
        Assert.Equal([(31, true), (33, false), (34, false)], (await workspace.GetHostAllocationCohortAsync(cohort)).Employees.Select(c => (c.HomeEmployeeId, c.AlreadyOnTarget)));
        // Only a worker employed under a contractor of an employer the host shares can be placed.
        var placement = await workspace.PreviewHostAllocationAsync(new(cohort, Today, [new(31, null), new(34, null)]));
        Assert.Equal([(true, false), (false, false)], placement.Items.Select(i => (i.AlreadyAllocated, i.CanQueue)));

        var move = await workspace.PreviewBulkTransitionAsync(new(EmploymentBulkCohort.RecentlyActive, Today.AddDays(-7), 8, 7, Today, []));
        Assert.Equal((33, "Berry Farm Pty Ltd", true), move.Items.Select(i => (i.EmployeeId, i.TargetContractorName, i.CanApply)).Single());
        var end = await workspace.PreviewTerminationAsync(new(EmploymentBulkCohort.RecentlyActive, Today.AddDays(-7), 7, Today, []));
        Assert.Equal([(31, true), (34, false)], end.Items.Select(i => (i.EmployeeId, i.CanApply)));
        var conditions = await workspace.PreviewConditionsAsync(new(EmploymentBulkCohort.RecentlyActive, Today.AddDays(-7), 7, Today, ClassificationLevel: "Level 3"));
        Assert.Equal([("Level 2", "Level 3", true), ("Level 1", "Level 3", false)], conditions.Items.Select(i => (i.PreviousClassificationLevel, i.ClassificationLevel, i.CanApply)));
        Assert.Equal([34], (await new FmsEmploymentAlignmentSource(farm.Host, farm.Api.Logger).ScanScopeAsync("BERRY1", DateOnly.FromDateTime(Today.AddDays(-7)), DateOnly.FromDateTime(Today))).Rows.Select(r => r.EmployeeId));
    }

    [Fact]
    public async Task QueuedEmploymentChangeIsAppliedAndItsResultRead()
    {
        await using var farm = await StartAsync();
        var workspace = new FmsEmploymentWorkspaceSource(farm.Host, farm.Api.Logger);
        var commands = new FmsEmploymentWorkspaceCommander(farm.Host, farm.Api.Logger);

        var preview = await workspace.PreviewBulkTransitionAsync(new(EmploymentBulkCohort.RecentlyActive, Today.AddDays(-7), 8, 7, Today, []));
        var queued = await commands.QueueBulkTransitionAsync(preview);
        Assert.True(queued.Success, queued.Message);
        var progress = await commands.GetBulkProgressAsync(queued.Command!);
        Assert.False(progress.IsRunning || progress.Failed);
        var cal = Assert.Single((await workspace.GetBulkCandidatesAsync(EmploymentBulkCohort.RecentlyActive, Today.AddDays(-7), 7)).Employees, c => c.EmployeeId == 33);
        Assert.Equal((7, Today), (cal.CurrentContractorId, cal.CurrentEmploymentStartDate));
        // The same change again is already applied.
        Assert.False((await workspace.PreviewBulkTransitionAsync(new(EmploymentBulkCohort.SelectedWorkers, Today.AddDays(-7), 7, 7, Today, [33]))).Items.Single().CanApply);
    }

    [Fact]
    public async Task LinkedHostRepairAlignsHostPayWithHome()
    {
        await using var farm = await StartAsync();
        var hostPay = new FmsHostPayAlignmentSource(farm.Host, farm.Api.Logger);
        var (from, to) = (new DateOnly(2025, 7, 1), DateOnly.FromDateTime(Today));

        var row = Assert.Single((await hostPay.ScanHostAsync("HILL2", from, to)).Rows);
        Assert.Equal(("Level 1", "Level 2"), (row.HostValue, row.HomeValue));
        var scan = (await new EmployeeWebQuery(farm.Api.Client).DeepScanEmploymentAsync(31))!;
        Assert.Equal("ClassificationLevelMismatch", Assert.Single(Assert.Single(scan.Hosts).PayAlignmentFindings).Code);

        var repair = new Talredex.Work.RepairHostedEmployeeEmploymentAndPayCommand(Guid.NewGuid(), "BERRY1", "HILL2", 7, new DateTime(2025, 7, 1), [501]);
        Assert.True((await farm.Commander.Queue(repair)).Success);
        var result = await new QueuedCommandWebQuery(farm.Commander.ApiClient).GetPayloadAsync<HostedWorkPayProfileSyncResult>(repair.MessageGuid, nameof(HostedWorkPayProfileSyncResult));
        Assert.Equal((231, "Level 2"), (Assert.Single(result.Value.Items).HostEmployeeId, result.Value.Items[0].ClassificationLevel));
        Assert.Empty((await hostPay.ScanHostAsync("HILL2", from, to)).Rows);
    }

    [Fact]
    public async Task FastIdCreatesALocalEmployeeAndRefusesALikelyDuplicate()
    {
        await using var farm = await StartAsync();
        Talredex.Workplace.CreateFastIdLocalEmployeeCommand Fay(bool anyway) =>
            new(Guid.NewGuid(), "Fay", "Hart", "Fay", 8, new DateTime(2000, 3, 3), null, null, Today, "C", "Level 1", "whm", anyway);

        var created = (await farm.Commander.Post(Fay(false))).GetWorkerIntakeOutcome();
        Assert.Equal((35, true), (created.HomeEmployeeId, created.SafeToPrintIdCard));
        var again = await farm.Commander.Post(Fay(false));
        Assert.False(again.Success);
        Assert.Contains("employee 35", again.Message);
        Assert.Equal(36, (await farm.Commander.Post(Fay(true))).GetWorkerIntakeOutcome().HomeEmployeeId);
        var fay = (await new EmployeeWebQuery(farm.Api.Client).GetEmployeeDto(35))!;
        Assert.Equal(("Coast Crew", Today), (fay.ContractorName, fay.StartDate));
    }
}
