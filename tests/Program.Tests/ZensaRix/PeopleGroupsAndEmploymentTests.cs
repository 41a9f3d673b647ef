/*
 * Runs the FMS adapters behind the People groups and Employment pages against a farm API session
 * whose data holds home farm BERRY1 and host farm HILL2. It covers group membership and badges,
 * field and fund fixes, host allocation and home gaps, identity correction and linking, pay
 * conditions, Fast ID intake and employment repair. StartAsync signs a client in, builds a
 * commander from its session, and gives FmsBlazorHostState the API client, that commander and a
 * message stream whose consumers post commands to the server. Each adapter is built on that host
 * state. Reads return scans and previews; writes queue or post commands, and their outcome is read
 * back before the test scans again.
 */
using Microsoft.Extensions.DependencyInjection;
using NorraRel.Farm.Contracts;
using Talredex.Client;
using Talredex.Client.Login;
using Talredex.Worker;
using Talredex.Workplace.Employment;
using Xunit;
using Yummy.App;
using Yummy.Central;
using Yummy.Client.Central;
using Yummy.Client.Employees;
using Yummy.Employees.Employment;
using Yummy.Employees.Groups;
using Yummy.Types;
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

    /// <summary>
    /// The record owns the signed-in client's provider and the API session and disposes them in
    /// that order: client first, then server.
    /// </summary>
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
        // ReadyAsync yields a signed-in client provider and its session. The commander built from
        // that session is shared by the host state and the returned record, so commands posted by
        // a test and by the adapters go through the same commander.
        var (client, session) = await api.StandIns.ReadyAsync();
        var commander = client.GetRequiredService<ITalredexCommanderFactory>().Create(session);
        var host = new FmsBlazorHostState();
        var org = new Organisation("B1", "BERRY1", "", "Berry Farm", null!, null!, null!, "", 7, null!, [], "");
        // The farm's message stream posts its commands to the server, as MessageConfig registers it.
        var stream = new Mediator(org.Code, "grower@farm.test", "office", api.Logger);
        CentralMessageConfig.RegisterConsumers(stream, new CommandWebClient(api.Client));
        // Of the host state's service slots, only the API client, the message stream and the
        // commander are set; the rest are null.
        host.SetFarm(new FarmAppSettings(org, null!, null!, "", "", null!, null!, "", api.Logger, null!, null!), api.Client,
            null!, null!, null!, null!, null!, null!, stream, commander, null!, null!, null!, null!, null!, null);
        return new Farm(api, client, commander, host);
    }

    /// <summary>
    /// Lists one group through the web group source and returns member employee ids in row order.
    /// With no parameters, the request carries an empty dictionary rather than null.
    /// </summary>
    static async Task<int[]> MembersAsync<TRow>(Farm farm, string groupId, Dictionary<string, string>? parameters = null) where TRow : class, IPeopleGroupMember =>
        (await new FmsWebGroupSource<TRow>(groupId, farm.Host, farm.Api.Logger).ListAsync(new PeopleGroupRequest(groupId, parameters ?? []))).Rows.Select(r => r.EmployeeId).ToArray();

    [Fact]
    public async Task GroupsListTheirMembersAndCountThem()
    {
        await using var farm = await StartAsync();

        // Cal lacks a TFN too, but his contractor has no employer reporting to the ATO.
        Assert.Equal(new[] { 34 }, await MembersAsync<MissingTfnRow>(farm, "missing-tfn"));
        // A created-on window of yesterday to today finds only employee 34, while the same group
        // with no window lists 31, 33 and 34.
        Assert.Equal(new[] { 34 }, await MembersAsync<NewStarterRow>(farm, "created-on", new() { ["from"] = "today-1", ["to"] = "today" }));
        Assert.Equal(new[] { 31, 33, 34 }, await MembersAsync<NewStarterRow>(farm, "created-on"));
        var badges = await new FmsWebGroupBadgeQuery(farm.Host, farm.Api.Logger).GetBadgesAsync(["created-on", "missing-super-fund", "missing-member-number", "missing-dob"]);
        // Badge counts come back in the order the groups were asked for: one member each for
        // created-on, missing super fund and missing member number, and none for missing date of
        // birth.
        Assert.Equal([1, 1, 1, 0], badges.Select(b => b.Count));
    }

    [Fact]
    public async Task GroupFixesAndFundChangesAreSavedAndLeaveTheGroups()
    {
        await using var farm = await StartAsync();
        var writer = new FmsPeopleGroupFieldWriter(farm.Host, farm.Api.Logger);
        var funds = new FmsPeopleGroupFundEditor(farm.Host, farm.Api.Logger);

        var written = await writer.WriteAsync([new(34, "tfn", "876 543 210"), new(31, "email", "ana@"), new(33, "tfn", "123456789")]);
        // Each write stands on its own rather than failing the batch. The TFN for 34 is saved,
        // while the email for 31 and the TFN for 33 are refused.
        Assert.Equal([true, false, false], written.Select(w => w.Success));
        // Saving 34's TFN empties the missing-TFN group.
        Assert.Empty(await MembersAsync<MissingTfnRow>(farm, "missing-tfn"));

        // A search on "host" matches exactly one fund, found by its USI.
        Assert.Equal("HOS0100AU", Assert.Single((await funds.SearchFundsAsync("host")).Funds).Usi);
        // Setting a fund by USI updates only employee 31.
        Assert.Equal(1, (await funds.SetFundAsync([31], "STA0100AU")).EmployeesUpdated);
        // Dee gets her employer's default fund; Cal's contractor has no employer to give one.
        var defaults = await funds.ApplyEmployerDefaultFundAsync([34, 33]);
        // Of employees 34 and 33, only one is updated.
        Assert.Equal(1, defaults.EmployeesUpdated);
        // The message accounts for the other as having an employer with no default fund.
        Assert.Contains("1 have an employer with no default fund", defaults.Message);
        // Once 31 has a set fund and another employee has the default, the missing-super-fund
        // group is empty.
        Assert.Empty(await MembersAsync<MissingSuperFundRow>(farm, "missing-super-fund"));
    }

    [Fact]
    public async Task EmploymentWorkspaceShowsHostsCohortsAndPreviews()
    {
        await using var farm = await StartAsync();
        var workspace = new FmsEmploymentWorkspaceSource(farm.Host, farm.Api.Logger);

        // HILL2 is the only host offered. It has one worker already allocated and one home gap.
        var hill = Assert.Single((await workspace.GetHostAllocationOptionsAsync()).Hosts);
        Assert.Equal(("HILL2", 1, 1), (hill.OrganisationCode, hill.AllocatedWorkerCount, hill.HomeGapCount));
        // The home-gap scan over the last week finds one employee. The display name is the
        // known-as name followed by the full name in brackets.
        Assert.Equal("Eli (Eli Grant)", Assert.Single((await workspace.ScanHomeGapsAsync("HILL2", Today.AddDays(-7))).Employees).DisplayName);
        var cohort = new HostAllocationCohortRequest(Today.AddDays(-7), [], false, true, true, "HILL2");
        // The cohort lists 31, 33 and 34, and only 31 is already employed at the host.
        Assert.Equal([(31, true), (33, false), (34, false)], (await workspace.GetHostAllocationCohortAsync(cohort)).Employees.Select(c => (c.HomeEmployeeId, c.AlreadyOnTarget)));
        // Only a worker employed under a contractor of an employer the host shares can be placed.
        var placement = await workspace.PreviewHostAllocationAsync(new(cohort, Today, [new(31, null), new(33, null)]));
        // 31 shows as already allocated and 33 can't be queued, so neither preview item would
        // become a placement.
        Assert.Equal([(true, false), (false, false)], placement.Items.Select(i => (i.AlreadyAllocated, i.CanQueue)));

        // Moving workers from contractor 8 to contractor 7 finds one employee who can be moved,
        // 33, shown under the target contractor's name.
        var move = await workspace.PreviewBulkTransitionAsync(new(EmploymentBulkCohort.RecentlyActive, Today.AddDays(-7), 8, 7, Today, []));
        Assert.Equal((33, "Berry Farm Pty Ltd", true), move.Items.Select(i => (i.EmployeeId, i.TargetContractorName, i.CanApply)).Single());
        // Termination lists 31 and 34, but only 31 can be ended.
        var end = await workspace.PreviewTerminationAsync(new(EmploymentBulkCohort.RecentlyActive, Today.AddDays(-7), 7, Today, []));
        Assert.Equal([(31, true), (34, false)], end.Items.Select(i => (i.EmployeeId, i.CanApply)));
        var conditions = await workspace.PreviewConditionsAsync(new(EmploymentBulkCohort.RecentlyActive, Today.AddDays(-7), 7, Today, ClassificationLevel: "Level 3"));
        // Setting Level 3 can be applied to the employee now on Level 2 but not to the one on
        // Level 1.
        Assert.Equal([("Level 2", "Level 3", true), ("Level 1", "Level 3", false)], conditions.Items.Select(i => (i.PreviousClassificationLevel, i.ClassificationLevel, i.CanApply)));
        // The home farm's alignment scan over the last week flags only employee 34.
        Assert.Equal([34], (await new FmsEmploymentAlignmentSource(farm.Host, farm.Api.Logger).ScanScopeAsync("BERRY1", DateOnly.FromDateTime(Today.AddDays(-7)), DateOnly.FromDateTime(Today))).Rows.Select(r => r.EmployeeId));
    }

    [Fact]
    public async Task QueuedEmploymentChangeIsAppliedAndItsResultRead()
    {
        await using var farm = await StartAsync();
        var workspace = new FmsEmploymentWorkspaceSource(farm.Host, farm.Api.Logger);
        var commands = new FmsEmploymentWorkspaceCommander(farm.Host, farm.Api.Logger);

        var preview = await workspace.PreviewBulkTransitionAsync(new(EmploymentBulkCohort.RecentlyActive, Today.AddDays(-7), 8, 7, Today, []));
        // The preview is queued exactly as returned, with no items removed.
        var queued = await commands.QueueBulkTransitionAsync(preview);
        Assert.True(queued.Success, queued.Message);
        var progress = await commands.GetBulkProgressAsync(queued.Command!);
        // Progress is read once with no polling, so the queued command is expected to have
        // finished already.
        Assert.False(progress.IsRunning || progress.Failed);
        var cal = Assert.Single((await workspace.GetBulkCandidatesAsync(EmploymentBulkCohort.RecentlyActive, Today.AddDays(-7), 7)).Employees, c => c.EmployeeId == 33);
        // 33 is now under contractor 7, with employment starting today, the date given in the
        // preview.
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

        // The one host pay mismatch for HILL2 is the host's Level 1 against the home's Level 2.
        var row = Assert.Single((await hostPay.ScanHostAsync("HILL2", from, to)).Rows);
        Assert.Equal(("Level 1", "Level 2"), (row.HostValue, row.HomeValue));
        var scan = (await new EmployeeWebQuery(farm.Api.Client).DeepScanEmploymentAsync(31))!;
        // The deep scan of employee 31 reports the same gap as a single finding on its one host.
        Assert.Equal("ClassificationLevelMismatch", Assert.Single(Assert.Single(scan.Hosts).PayAlignmentFindings).Code);

        var repair = new Talredex.Work.RepairHostedEmployeeEmploymentAndPayCommand(Guid.NewGuid(), "BERRY1", "HILL2", 7, new DateTime(2025, 7, 1), [501]);
        // The repair is queued directly through the commander, not through an adapter.
        Assert.True((await farm.Commander.Queue(repair)).Success);
        // The typed result is read back by the command's message guid and the result type's name.
        var result = await new QueuedCommandWebQuery(farm.Commander.ApiClient).GetPayloadAsync<HostedWorkPayProfileSyncResult>(repair.MessageGuid, nameof(HostedWorkPayProfileSyncResult));
        // Host employee 231 moves to Level 2, matching the home farm, and the host scan then finds
        // nothing.
        Assert.Equal((231, "Level 2"), (Assert.Single(result.Value.Items).HostEmployeeId, result.Value.Items[0].ClassificationLevel));
        Assert.Empty((await hostPay.ScanHostAsync("HILL2", from, to)).Rows);
    }

    [Fact]
    public async Task FastIdCreatesALocalEmployeeAndRefusesALikelyDuplicate()
    {
        await using var farm = await StartAsync();
        // Builds the same Fast ID for contractor 8 each time; only the final flag changes.
        Talredex.Workplace.CreateFastIdLocalEmployeeCommand Fay(bool anyway) =>
            new(Guid.NewGuid(), "Fay", "Hart", "Fay", 8, new DateTime(2000, 3, 3), null, null, Today, "C", "Level 1", "whm", anyway);

        var created = (await farm.Commander.Post(Fay(false))).GetWorkerIntakeOutcome();
        // The first post creates employee 35, who can print an ID card straight away.
        Assert.Equal((35, true), (created.HomeEmployeeId, created.SafeToPrintIdCard));
        var again = await farm.Commander.Post(Fay(false));
        Assert.False(again.Success);
        // An identical second post is refused, and the message names the existing employee 35.
        Assert.Contains("employee 35", again.Message);
        // With the flag set, the same details create employee 36 anyway.
        Assert.Equal(36, (await farm.Commander.Post(Fay(true))).GetWorkerIntakeOutcome().HomeEmployeeId);
        var fay = (await new EmployeeWebQuery(farm.Api.Client).GetEmployeeDto(35))!;
        // The new employee carries contractor 8's name and starts today.
        Assert.Equal(("Coast Crew", Today), (fay.ContractorName, fay.StartDate));
        // The employee sync lists her among the changes since before she was created.
        var changes = await new Yummy.Employees.EmployeeSummarySyncBatchWebQuery(farm.Api.Client).PullChangesAsync(DateTimeOffset.Now.AddMinutes(-1), false, DateTimeOffset.Now);
        // The sync batch is keyed by employee id and holds both new employees in creation order.
        Assert.Equal([35, 36], changes.Result.Changes.Select(c => c.Key));
    }

    /// <summary>The queued command's progress once it has run: not failed, with its log and failed items' messages.</summary>
    static async Task<IReadOnlyList<string>> RunAsync(FmsEmploymentWorkspaceCommander commands, EmploymentBulkQueueResult queued)
    {
        Assert.True(queued.Success, queued.Message);
        var progress = await commands.GetBulkProgressAsync(queued.Command!);
        Assert.False(progress.IsRunning || progress.Failed, progress.Message);
        // Only log messages new in this read are returned. That is where a failed item's message
        // appears, as the identity correction test checks.
        return progress.NewLogMessages;
    }

    [Fact]
    public async Task HostAllocationEmploysAHomeWorkerAtTheHost()
    {
        await using var farm = await StartAsync();
        var (workspace, commands) = (new FmsEmploymentWorkspaceSource(farm.Host, farm.Api.Logger), new FmsEmploymentWorkspaceCommander(farm.Host, farm.Api.Logger));
        var cohort = new HostAllocationCohortRequest(Today.AddDays(-7), [], false, false, true, "HILL2");

        // Previews, queues and runs the allocation of employee 34 to HILL2 in one chain, using the
        // cohort built just above.
        await RunAsync(commands, await commands.QueueHostAllocationAsync(await workspace.PreviewHostAllocationAsync(new(cohort, Today, [new(34, null)]))));
        var dee = Assert.Single((await workspace.GetHostAllocationCohortAsync(cohort)).Employees, c => c.HomeEmployeeId == 34);
        // 34 is now on the host as host employee 233.
        Assert.Equal((true, 233), (dee.AlreadyOnTarget, dee.TargetHostEmployeeId));
        var employees = new EmployeeWebQuery(farm.Api.Client);
        // The host employment gets exactly one pay transition, effective today at Level 1.
        Assert.Equal((Today, "Level 1"), Assert.Single((await employees.DeepScanEmploymentAsync(34))!.Hosts).Detail.PayTransitions.Select(t => (t.EffectiveDate, t.ClassificationLevel)).Single());
        // Worker 503 is now listed at both farms, as home employee 34 and host employee 233.
        Assert.Equal([("BERRY1", "34"), ("HILL2", "233")], (await employees.GetWorkerFarms(503)).Select(f => (f.FarmCode, f.EmployeeId)));
    }

    [Fact]
    public async Task HomeGapIsClosedWithANewWorkerAndHomeEmployee()
    {
        await using var farm = await StartAsync();
        var (workspace, commands) = (new FmsEmploymentWorkspaceSource(farm.Host, farm.Api.Logger), new FmsEmploymentWorkspaceCommander(farm.Host, farm.Api.Logger));

        var eli = Assert.Single((await workspace.ScanHomeGapsAsync("HILL2", Today.AddDays(-7))).Employees);
        var create = new HostAllocationReverseSelection(232, 7, HostAllocationReverseResolution.CreateIdentityAndLink);
        // Closes host employee 232's gap by creating an identity and a home employee under
        // contractor 7, starting on the host employment's start date.
        await RunAsync(commands, await commands.QueueReverseHostAllocationAsync(eli, create, eli.SourceEmploymentStartDate!.Value));
        // A second scan finds no gap left.
        Assert.Empty((await workspace.ScanHomeGapsAsync("HILL2", Today.AddDays(-7))).Employees);
        var home = (await new EmployeeWebQuery(farm.Api.Client).GetEmployeeDto(35))!;
        // The new home employee is 35, the next id. It is linked to new worker 504, sits under
        // contractor 7's name, and starts six days ago, carried over from the host.
        Assert.Equal(("Eli", 504L, "Berry Farm Pty Ltd", Today.AddDays(-6)), (home.FirstName, home.WorkerId, home.ContractorName, home.StartDate));
    }

    [Fact]
    public async Task HostIdentityCorrectionIsSavedUnlessTheDetailsChangedSinceRead()
    {
        await using var farm = await StartAsync();
        var (workspace, commands) = (new FmsEmploymentWorkspaceSource(farm.Host, farm.Api.Logger), new FmsEmploymentWorkspaceCommander(farm.Host, farm.Api.Logger));
        var eli = Assert.Single((await workspace.ScanHomeGapsAsync("HILL2", Today.AddDays(-7))).Employees);
        // Each correction carries the details as first scanned, then the new values; only the new
        // email differs between calls.
        CorrectHostAllocationIdentityCommand Correct(string email) =>
            new(Guid.NewGuid(), "HILL2", 232, eli.FirstName!, eli.LastName!, eli.KnownAs!, eli.DateOfBirth, eli.Email!, eli.PassportNumber ?? "", "Eli", "Grant", "Eli", eli.DateOfBirth, email, "NZ778899");

        // The first correction matches the scanned details, so the new email and passport are
        // saved.
        await RunAsync(commands, await commands.QueueHostIdentityCorrectionAsync(Correct("eli.grant@workers.test")));
        var corrected = Assert.Single((await workspace.ScanHomeGapsAsync("HILL2", Today.AddDays(-7))).Employees);
        Assert.Equal(("eli.grant@workers.test", "NZ778899"), (corrected.Email, corrected.PassportNumber));
        // A correction made from the details as first read no longer matches them.
        Assert.Contains("Eli Grant: The Host employee's details changed since they were read; scan again.", await RunAsync(commands, await commands.QueueHostIdentityCorrectionAsync(Correct("eli@other.test"))));
    }

    [Fact]
    public async Task HostEmployeeIsLinkedToTheMatchingHomeEmployee()
    {
        await using var farm = await StartAsync();
        var (workspace, commands) = (new FmsEmploymentWorkspaceSource(farm.Host, farm.Api.Logger), new FmsEmploymentWorkspaceCommander(farm.Host, farm.Api.Logger));
        // The office gives Eli a Fast ID at Home; the Host's gap then finds him there.
        await farm.Commander.Post(new Talredex.Workplace.CreateFastIdLocalEmployeeCommand(Guid.NewGuid(), "Eli", "Grant", "Eli", 7, new DateTime(1998, 2, 14), "eli@workers.test", null, Today, "C", "Level 1", "res", false));

        // The gap now has one candidate, home employee 35, which can be linked and is recommended.
        var match = Assert.Single(Assert.Single((await workspace.ScanHomeGapsAsync("HILL2", Today.AddDays(-7))).Employees).Candidates);
        Assert.Equal((35, true, true), (match.HomeEmployeeId, match.CanLink, match.Recommended));
        // Links host employee 232 to home employee 35 under contractor 7, using the candidate's
        // worker id.
        await RunAsync(commands, await commands.QueueHostEmployeeIdentityLinkAsync(new(Guid.NewGuid(), "HILL2", 232, 35, 7, match.WorkerId)));
        Assert.Empty((await workspace.ScanHomeGapsAsync("HILL2", Today.AddDays(-7))).Employees);
        // Worker 504 then lists both farms, as home employee 35 and host employee 232.
        Assert.Equal([("BERRY1", "35"), ("HILL2", "232")], (await new EmployeeWebQuery(farm.Api.Client).GetWorkerFarms(504)).Select(f => (f.FarmCode, f.EmployeeId)));
    }

    [Fact]
    public async Task ConditionsComparisonIsPreparedWithAnAnchorAtTheHost()
    {
        await using var farm = await StartAsync();
        var (workspace, commands) = (new FmsEmploymentWorkspaceSource(farm.Host, farm.Api.Logger), new FmsEmploymentWorkspaceCommander(farm.Host, farm.Api.Logger));
        var eli = Assert.Single((await workspace.ScanHomeGapsAsync("HILL2", Today.AddDays(-7))).Employees);
        // Creates home employee 35 from the host gap, starting six days ago.
        await RunAsync(commands, await commands.QueueReverseHostAllocationAsync(eli, new(232, 7, HostAllocationReverseResolution.CreateIdentityAndLink), Today.AddDays(-6)));
        // Eli's Hill Farm employment has no conditions on its start.
        Assert.Empty(Assert.Single((await workspace.DeepScanEmployeeAsync(35)).Hosts).Detail.PayTransitions);

        // Preparing the comparison for employee 35 and contractor 7 adds one anchor transition to
        // the host employment.
        var prepared = await commands.PrepareConditionsComparisonAsync(35, 7);
        Assert.True(prepared.Success, prepared.Message);
        var anchor = Assert.Single(Assert.Single((await workspace.DeepScanEmployeeAsync(35)).Hosts).Detail.PayTransitions);
        // The anchor sits on the employment's start, six days ago, with the res tax type and Level
        // 1.
        Assert.Equal((Today.AddDays(-6), "res", "Level 1"), (anchor.EffectiveDate, anchor.TaxType, anchor.ClassificationLevel));
    }

    [Fact]
    public async Task ReconciledHomeConditionsAreSavedAndTheHostAligned()
    {
        await using var farm = await StartAsync();
        var commands = new FmsEmploymentWorkspaceCommander(farm.Host, farm.Api.Logger);
        var hostPay = new FmsHostPayAlignmentSource(farm.Host, farm.Api.Logger);
        var (from, to) = (new DateOnly(2025, 7, 1), DateOnly.FromDateTime(Today));
        // One host pay mismatch exists before the reconcile.
        Assert.Single((await hostPay.ScanHostAsync("HILL2", from, to)).Rows);
        // Builds a transition on the first of the month with the whm tax type and the given level.
        EmploymentWorkspacePayTransition Level(int year, int month, int level) => new(new DateTime(year, month, 1), "whm", "C", $"Level {level}", null);

        // Three transitions for employee 31 under contractor 7, the first placed on the
        // employment's start.
        var saved = await commands.ReconcilePayTimelineAsync(new(31, 7, new DateTime(2024, 2, 1), [Level(2024, 2, 1), Level(2025, 7, 2), Level(2026, 1, 3)]));
        Assert.True(saved.Success, saved.Message);
        // Saving the home timeline also aligns the host, so its mismatch is gone.
        Assert.Empty((await hostPay.ScanHostAsync("HILL2", from, to)).Rows);
        var scan = (await new EmployeeWebQuery(farm.Api.Client).DeepScanEmploymentAsync(31))!;
        Assert.Equal(["Level 1", "Level 2", "Level 3"], scan.Local.PayTransitions.Select(t => t.ClassificationLevel));
        // The host keeps only the transitions from Level 2 on: two of the three saved at home.
        Assert.Equal(["Level 2", "Level 3"], Assert.Single(scan.Hosts).Detail.PayTransitions.Select(t => t.ClassificationLevel));
        // Conditions that leave the employment's start without any are refused.
        var unanchored = await commands.ReconcilePayTimelineAsync(new(31, 7, new DateTime(2024, 2, 1), [Level(2025, 7, 2)]));
        Assert.False(unanchored.Success);
        Assert.Contains("must start on the employment start", unanchored.Message);
    }

    [Fact]
    public async Task FastIdUnderTheFarmsEmployerBecomesAWorkerIsPlacedOnTheHostAndCanPrint()
    {
        await using var farm = await StartAsync();
        var intake = new Talredex.Client.WorkerWebQuery(farm.Commander.ApiClient);
        // Posts a Fast ID under contractor 7 and returns the new home employee id. Without an
        // email, the birth date is left out as well.
        async Task<int> FastId(string first, string? email) => (await farm.Commander.Post(new Talredex.Workplace.CreateFastIdLocalEmployeeCommand(Guid.NewGuid(), first, "Hart", first, 7,
            email is null ? null : new DateTime(2000, 3, 3), email, null, Today, "C", "Level 1", "whm", false))).GetWorkerIntakeOutcome().HomeEmployeeId!.Value;
        var fay = await FastId("Fay", "fay@workers.test");

        var ready = (await intake.GetReadinessAsync("BERRY1", fay)).Value;
        // A fresh Fast ID has one next step, upgrading to a worker, and can't print an ID card
        // yet.
        Assert.Equal((WorkerIntakeNextActionCode.UpgradeToWorker, false), (Assert.Single(ready.NextActions), ready.SafeToPrintIdCard));
        var worker = (await farm.Commander.Post(new UpgradeToWorkerCommand(Guid.NewGuid(), fay))).GetWorkerIntakeOutcome();
        // After the upgrade, the card can print and a worker id exists.
        Assert.True(worker.SafeToPrintIdCard && worker.WorkerId is not null, worker.Message);
        var host = (await intake.GetReadinessAsync("BERRY1", fay, "HILL2")).Value;
        // Against HILL2, readiness asks for a host employment record and offers one contractor
        // option, local id 3.
        Assert.Equal((WorkerIntakeSeverity.Info, WorkerIntakeNextActionCode.CreateHostEmploymentRecord, 3), (host.Severity, Assert.Single(host.NextActions), Assert.Single(host.HostContractorOptions).LocalContractorId));
        // Places the employee at HILL2 using contractor option 3 and contractor 7, with the new
        // worker id.
        var placed = (await farm.Commander.Post(new PlaceEmployeeOnHost(Guid.NewGuid(), "BERRY1", "HILL2", 3, 7, fay, worker.WorkerId!.Value))).GetWorkerIntakeOutcome();
        Assert.Equal(WorkerIntakeSeverity.OK, placed.Severity);
        // The worker is then listed at both farms, as the home and the host employee.
        Assert.Equal([("BERRY1", $"{fay}"), ("HILL2", $"{placed.HostEmployeeId}")], (await new EmployeeWebQuery(farm.Api.Client).GetWorkerFarms(worker.WorkerId.Value)).Select(f => (f.FarmCode, f.EmployeeId)));
        // The Worker tab reads the worker's current employment, with both workplaces.
        Assert.Equal([fay, placed.HostEmployeeId!.Value], (await intake.FindCurrentEmployment(worker.WorkerId.Value, 7)).Value.Workplaces.Select(w => w.LocalEmployeeId));
        // With the placement made, readiness for HILL2 reports that no action is needed.
        Assert.Equal(WorkerIntakeOutcomeCode.NoActionRequired, (await intake.GetReadinessAsync("BERRY1", fay, "HILL2")).Value.Code);
        // Without a birth date and a passport or email, no worker is made.
        var gus = await FastId("Gus", null);
        Assert.Equal((WorkerIntakeSeverity.Blocked, null), ((await farm.Commander.Post(new UpgradeToWorkerCommand(Guid.NewGuid(), gus))).GetWorkerIntakeOutcome().Severity, (long?)null));
    }

    [Fact]
    public async Task EmploymentTimelineRepairClearsTheIssue()
    {
        await using var farm = await StartAsync();
        var source = new FmsEmploymentAlignmentSource(farm.Host, farm.Api.Logger);
        var (from, to) = (DateOnly.FromDateTime(Today.AddDays(-7)), DateOnly.FromDateTime(Today));
        var dee = Assert.Single((await source.ScanScopeAsync("BERRY1", from, to)).Rows);
        // The only row is employee 34, whose repair is to create the missing employment.
        Assert.Equal(LocalEmploymentRepairAction.CreateMissingEmployment, dee.RepairAction);

        // The alignment repairer hands host pay work to a host pay discrepancy repairer built on
        // the same host state.
        var repairer = new FmsEmploymentAlignmentRepairer(new FmsHostPayDiscrepancyRepairer(farm.Host, farm.Api.Logger), farm.Host, farm.Api.Logger);
        var queued = await repairer.RepairAsync([dee]);
        Assert.True(queued.Success, queued.Message);
        // Repairing the one row queues exactly one command, and a single progress read shows it
        // has finished.
        var progress = await repairer.GetProgressAsync(Assert.Single(queued.Commands!));
        Assert.False(progress.IsRunning || progress.Failed, progress.Message);
        Assert.Empty((await source.ScanScopeAsync("BERRY1", from, to)).Rows);
        // 34 now has one employment record, starting yesterday.
        Assert.Equal(Today.AddDays(-1), Assert.Single((await new EmployeeWebQuery(farm.Api.Client).GetEmploymentHistory(34)).Result.Records).StartDate);
    }
}
