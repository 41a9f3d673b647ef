/*
 * Drives the employment workspace tools through bUnit against hand-written doubles registered as
 * singletons in the test host's service container. Each test builds a signed-in context, renders
 * one tool, and clicks and changes its elements in the order a user would. It then checks what the
 * doubles recorded: the preview requests the source received and the previews the commander
 * queued. The doubles return fixed payloads built around one worker with employee id 5, so every
 * id, name and count asserted here traces back to those payloads. PreviewGate holds a preview open
 * and ProgressFailure makes progress polls fail, for the tests that need either.
 */
using Bunit;
using Microsoft.Extensions.DependencyInjection;
using NorraRel.Farm.Components.People;
using NorraRel.Farm.Contracts;
using NorraRel.Farm.Pages;
using NorraRel.Farm.Services;
using Talredex.Central;
using Talredex.Worker;
using Xunit;
using Yummy.Employees.Employment;
using Yummy.Employees.Groups;

namespace Program.Tests;

/// <summary>
/// The employment workspace tools that build today (terminate, contractor move, check and repair)
/// over doubles of the host's employment source, commander and alignment services.
/// </summary>
public class EmploymentToolsTests
{
    /// <summary>
    /// Passed to every test host. Its first value, FARM1, is the same code the source double gives
    /// as the home organisation and the alignment double gives as its only scope.
    /// </summary>
    private static readonly OrgSumm Farm = new("FARM1", "Farm One", "F1", "FarmDb");

    /// <summary>
    /// Builds a signed-in host and registers the given doubles as singletons, so the instance a
    /// test keeps is the one the rendered tool is injected with, and its recorded lists can be read
    /// after the clicks. Tests that need more services add them to the returned context before
    /// rendering.
    /// </summary>
    private static BunitContext Create(WorkspaceSource source, Commander commander)
    {
        var context = NorraRelTestHost.Create(new TestWorkspaceSession { IsSignedIn = true }, Farm);
        context.Services.AddSingleton<IEmploymentWorkspaceSource>(source);
        context.Services.AddSingleton<IEmploymentWorkspaceCommander>(commander);
        return context;
    }

    [Fact]
    public async Task Terminate_PreviewsTheSelectedWorkersAndQueuesTheirTermination()
    {
        var source = new WorkspaceSource();
        var commander = new Commander();
        await using var context = Create(source, commander);

        // The Action parameter puts the shared cohort tool into terminate mode. The value 3 chosen
        // below matches the id of the first contractor option the source double returns.
        var tool = context.Render<EmploymentCohortChange>(parameters => parameters.Add(p => p.Action, EmploymentCohortAction.Terminate));
        // WaitForAssertion retries the whole lambda after each render until it stops throwing, so
        // the change is made once the filter select exists.
        tool.WaitForAssertion(() => tool.Find(".employment-bulk-filters select").Change("3"));
        tool.FindAll("button").Single(button => button.TextContent == "Scan workers").Click();
        // The row click selects the one candidate the double returns, whose employee id is 5.
        tool.WaitForAssertion(() => tool.FindAll("tbody tr").Single(row => row.TextContent.Contains("Ann Lee")).Click());
        tool.FindAll("button").Single(button => button.TextContent == "Preview").Click();
        // The confirm button only appears once the preview has come back, so it too is found
        // inside a retry.
        tool.WaitForAssertion(() => tool.FindAll("button").Single(button => button.TextContent.StartsWith("Confirm and queue")).Click());

        // The preview request must carry exactly the one selected id, and Assert.Single also
        // proves the preview was asked for only once.
        Assert.Equal([5], Assert.Single(source.Terminations).EmployeeIds);
        // Retried, in case the queue call completes after the click has returned.
        tool.WaitForAssertion(() => Assert.Single(commander.QueuedTerminations));
    }

    [Fact]
    public async Task Contractor_MovesTheSelectedWorkersToTheTargetContractor()
    {
        var source = new WorkspaceSource();
        var commander = new Commander();
        await using var context = Create(source, commander);

        // The contractor move tool takes no parameter, and its scan button, checkbox, target
        // select and preview button are found by class.
        var tool = context.Render<EmploymentBulkTransition>();
        tool.Find(".employment-bulk-scan").Click();
        tool.WaitForElement(".employment-bulk-candidates input[type=checkbox]").Change(true);
        // 4 matches the second contractor option in the source double and must arrive as the
        // request's TargetContractorId.
        tool.Find(".employment-bulk-target").Change("4");
        tool.Find(".employment-bulk-preview-button").Click();
        tool.WaitForAssertion(() => tool.FindAll("button").Single(button => button.TextContent.StartsWith("Confirm and queue")).Click());

        // The move is read from the source's Moves list, because the commander double's
        // QueueBulkTransitionAsync records nothing.
        var request = Assert.Single(source.Moves);
        Assert.Equal(4, request.TargetContractorId);
        Assert.Equal([5], request.EmployeeIds);
        // The success text follows the commander double's progress reply, which is its finished
        // reply whenever ProgressFailure is null.
        tool.WaitForAssertion(() => Assert.Contains("Employment command completed successfully.", tool.Markup));
    }

    [Fact]
    public async Task Conditions_PreviewsANewLevelForTheSelectedWorkersOfLastWeeksPayrunAndQueuesIt()
    {
        var source = new WorkspaceSource();
        var commander = new Commander();
        await using var context = Create(source, commander);

        var tool = context.Render<EmploymentConditionsChange>();
        tool.WaitForAssertion(() => tool.FindAll("button").Single(button => button.TextContent == "Scan").Click());
        tool.WaitForElement(".conditions-table-wrap input[type=checkbox]").Change(true);
        // Index 2 is the select whose value lands in Amendment.ClassificationLevel, as the
        // assertion below shows. The candidate starts at Level 1, so Level 2 is a real change.
        tool.FindAll(".conditions-change select")[2].Change("Level 2");
        tool.FindAll("button").Single(button => button.TextContent == "Preview").Click();
        tool.WaitForAssertion(() => tool.FindAll("button").Single(button => button.TextContent.StartsWith("Confirm and queue")).Click());

        // DayOfWeek numbers Sunday 0 through Saturday 6, so (day + 6) % 7 counts the days back to
        // this week's Monday: Wednesday 3 gives 2, Sunday 0 gives 6 and Monday 1 gives 0.
        var monday = DateTime.Today.AddDays(-(((int)DateTime.Today.DayOfWeek + 6) % 7));
        // The first scan must cover the whole previous week. On a Wednesday that runs from the
        // Monday nine days back through the Sunday three days back.
        Assert.Equal((monday.AddDays(-7), monday.AddDays(-1)), source.ConditionScans[0]);
        var request = Assert.Single(source.ConditionPreviews);
        Assert.Equal([5], request.EmployeeIds);
        // The untouched TaxType must reach the request as an empty string, beside the one level
        // that was chosen.
        Assert.Equal(("Level 2", ""), (request.Amendment.ClassificationLevel, request.Amendment.TaxType));
        Assert.Single(commander.QueuedConditions);
        tool.WaitForAssertion(() => Assert.Contains("Employment command completed successfully.", tool.Markup));
    }

    [Fact]
    public async Task Conditions_DropsThePreviewWhenAnotherFieldChangesAfterIt()
    {
        await using var context = Create(new WorkspaceSource(), new Commander());

        var tool = context.Render<EmploymentConditionsChange>();
        tool.WaitForAssertion(() => tool.FindAll("button").Single(button => button.TextContent == "Scan").Click());
        tool.WaitForElement(".conditions-table-wrap input[type=checkbox]").Change(true);
        tool.FindAll(".conditions-change select")[2].Change("Level 2");
        tool.FindAll("button").Single(button => button.TextContent == "Preview").Click();
        // Waiting for the confirm button makes sure the change below comes after the preview has
        // rendered, not before it.
        tool.WaitForAssertion(() => Assert.Contains("Confirm and queue", tool.Markup));
        // This changes the first select, a field other than the level, and that change must throw
        // the preview away.
        tool.FindAll(".conditions-change select")[0].Change("whm");

        // Checked without waiting: the confirm button must already be gone in the render that
        // follows the change.
        Assert.DoesNotContain("Confirm and queue", tool.Markup);
    }

    [Fact]
    public async Task Conditions_ShowsTheErrorWhenAProgressPollFails()
    {
        // Set at construction, so every progress poll returns a faulted task that carries this
        // exception.
        var commander = new Commander { ProgressFailure = new HttpRequestException("The farm server did not answer.") };
        await using var context = Create(new WorkspaceSource(), commander);

        var tool = context.Render<EmploymentConditionsChange>();
        tool.WaitForAssertion(() => tool.FindAll("button").Single(button => button.TextContent == "Scan").Click());
        tool.WaitForElement(".conditions-table-wrap input[type=checkbox]").Change(true);
        tool.FindAll(".conditions-change select")[2].Change("Level 2");
        tool.FindAll("button").Single(button => button.TextContent == "Preview").Click();
        tool.WaitForAssertion(() => tool.FindAll("button").Single(button => button.TextContent.StartsWith("Confirm and queue")).Click());

        // The status element must show the exception's message word for word.
        tool.WaitForAssertion(() => Assert.Equal("The farm server did not answer.", tool.Find(".conditions-status").TextContent));
    }

    [Fact]
    public async Task HostAllocation_PreviewsTheSelectedHomeWorkersOnTheTargetHostAndQueuesThem()
    {
        var source = new WorkspaceSource();
        var commander = new Commander();
        await using var context = Create(source, commander);

        var tool = context.Render<HostAllocationView>();
        // HOST2 becomes the target. The chip named Host One then picks HOST1 as a source host,
        // which is the code the cohort request must record.
        tool.WaitForElement(".host-allocation-filters select").Change("HOST2");
        tool.FindAll(".host-chips button").Single(button => button.TextContent == "Host One").Click();
        tool.FindAll("button").Single(button => button.TextContent == "Scan workers").Click();
        tool.WaitForElement(".host-allocation-table input[type=checkbox]").Change(true);
        tool.FindAll("button").Single(button => button.TextContent == "Preview").Click();
        tool.WaitForAssertion(() => tool.FindAll("button").Single(button => button.TextContent == "Confirm and queue").Click());

        // Nothing in this test touches the recent-activity setting, so the true expected below is
        // the view's starting value.
        var cohort = source.Cohorts[0];
        Assert.Equal(["HOST1"], cohort.SourceHostOrganisationCodes);
        Assert.Equal(("HOST2", true), (cohort.TargetHostOrganisationCode, cohort.RequireRecentActivity));
        // Here the preview variable holds the recorded request, not the returned payload.
        var preview = Assert.Single(source.Allocations);
        Assert.Equal(5, Assert.Single(preview.Employees).HomeEmployeeId);
        // The request's start date must fall on a Monday.
        Assert.Equal(DayOfWeek.Monday, preview.EmploymentStartDate.DayOfWeek);
        // The queued payload is the double's own, whose target is fixed at HOST2, so this checks
        // that the payload reached the commander as it was returned.
        Assert.Equal("HOST2", Assert.Single(commander.QueuedAllocations).TargetHostOrganisationCode);
        tool.WaitForAssertion(() => Assert.Contains("Host allocation completed.", tool.Markup));
    }

    [Fact]
    public async Task Conditions_KeepsTheSelectionWhenARowIsClickedWhileThePreviewLoads()
    {
        var source = new WorkspaceSource();
        // RunContinuationsAsynchronously stops SetResult from running the code that waits on the
        // gate inline on the test's thread.
        var preview = new TaskCompletionSource(TaskCreationOptions.RunContinuationsAsynchronously);
        // The source awaits this gate after it records the request, so the preview stays pending
        // until SetResult below.
        source.PreviewGate = preview.Task;
        await using var context = Create(source, new Commander());

        var tool = context.Render<EmploymentConditionsChange>();
        tool.WaitForAssertion(() => tool.FindAll("button").Single(button => button.TextContent == "Scan").Click());
        tool.WaitForElement(".conditions-table-wrap input[type=checkbox]").Change(true);
        tool.FindAll(".conditions-change select")[2].Change("Level 2");
        tool.FindAll("button").Single(button => button.TextContent == "Preview").Click();
        // This click comes while the preview is still pending. The row's checkbox had already
        // selected it.
        tool.FindAll("tbody tr").Single(row => row.TextContent.Contains("Ann Lee")).Click();
        // Releasing the gate lets the preview finish only after the click.
        preview.SetResult();

        tool.WaitForAssertion(() => Assert.Contains("Confirm and queue", tool.Markup));
        // One of one selected means the click made during loading left the selection as it was.
        Assert.Contains("1 selected of 1", tool.Markup);
    }

    [Fact]
    public async Task Terminate_KeepsTheSelectionWhenARowIsClickedWhileThePreviewLoads()
    {
        var source = new WorkspaceSource();
        var preview = new TaskCompletionSource(TaskCreationOptions.RunContinuationsAsynchronously);
        source.PreviewGate = preview.Task;
        await using var context = Create(source, new Commander());

        var tool = context.Render<EmploymentCohortChange>(parameters => parameters.Add(p => p.Action, EmploymentCohortAction.Terminate));
        tool.WaitForAssertion(() => tool.Find(".employment-bulk-filters select").Change("3"));
        tool.FindAll("button").Single(button => button.TextContent == "Scan workers").Click();
        tool.WaitForAssertion(() => tool.FindAll("tbody tr").Single(row => row.TextContent.Contains("Ann Lee")).Click());
        tool.FindAll("button").Single(button => button.TextContent == "Preview").Click();
        // A second click on the row, made while the preview is held. The first click above had
        // selected it.
        tool.FindAll("tbody tr").Single(row => row.TextContent.Contains("Ann Lee")).Click();
        preview.SetResult();

        tool.WaitForAssertion(() => Assert.Contains("Confirm and queue", tool.Markup));
        // The worker must still be selected once the held preview finishes.
        Assert.Contains("1 selected of 1 worker(s)", tool.Markup);
    }

    [Fact]
    public async Task HostAllocation_KeepsTheSelectionWhenARowIsClickedWhileThePreviewLoads()
    {
        var source = new WorkspaceSource();
        var preview = new TaskCompletionSource(TaskCreationOptions.RunContinuationsAsynchronously);
        source.PreviewGate = preview.Task;
        await using var context = Create(source, new Commander());

        var tool = context.Render<HostAllocationView>();
        tool.WaitForElement(".host-allocation-filters select").Change("HOST2");
        tool.FindAll(".host-chips button").Single(button => button.TextContent == "Host One").Click();
        tool.FindAll("button").Single(button => button.TextContent == "Scan workers").Click();
        tool.WaitForElement(".host-allocation-table input[type=checkbox]").Change(true);
        tool.FindAll("button").Single(button => button.TextContent == "Preview").Click();
        // A row of the host table is clicked while the held preview is pending, after its checkbox
        // selected it.
        tool.FindAll(".host-allocation-table tbody tr").Single(row => row.TextContent.Contains("Ann Lee")).Click();
        preview.SetResult();

        tool.WaitForAssertion(() => Assert.Contains("Confirm and queue", tool.Markup));
        Assert.Contains("1 selected of 1", tool.Markup);
    }

    [Fact]
    public async Task CheckAndRepair_ScansAnOrganisationAndQueuesTheSelectedRepairs()
    {
        // One instance serves both interfaces, so the repairs the view sends land in the same
        // Repaired list the assertion reads.
        var alignment = new Alignment();
        await using var context = NorraRelTestHost.Create(new TestWorkspaceSession { IsSignedIn = true }, Farm);
        context.Services.AddSingleton<IEmploymentAlignmentSource>(alignment);
        context.Services.AddSingleton<IEmploymentAlignmentRepairer>(alignment);

        var tool = context.Render<EmploymentTimelineIssuesGroupView>();
        // The alignment double lists a single scope, so Single finds its one chip, and the click
        // scans that scope.
        tool.WaitForAssertion(() => tool.FindAll(".people-groups-chips button").Single().Click());
        tool.WaitForElement(".people-groups-table input[type=checkbox]").Change(true);
        // Sends the checked rows to RepairAsync, and the double answers with success and the row
        // count.
        tool.Find(".timeline-repair").Click();

        tool.WaitForAssertion(() => Assert.Equal(5, Assert.Single(alignment.Repaired).EmployeeId));
        // The 1 matches the single row that was passed to RepairAsync.
        Assert.Contains("1 employees queued for repair.", tool.Markup);
    }

    [Fact]
    public async Task HostDifferences_ExportsEveryHostsDifferencesAsCsv()
    {
        await using var context = NorraRelTestHost.Create(new TestWorkspaceSession { IsSignedIn = true }, Farm);
        // Registered by type, so the container builds its own HostPay. This test reads only the
        // markup and the download call, not the double's counter.
        context.Services.AddSingleton<IHostPayAlignmentSource, HostPay>();
        context.Services.AddSingleton<IHostPayDiscrepancyRepairer, NotSupportedHostPayDiscrepancyRepairer>();
        context.Services.AddSingleton<IPeopleGroupsRefresh, NoOpPeopleGroupsRefresh>();
        // The matcher accepts any arguments, and SetVoidResult completes each call, so the view's
        // awaited interop call returns instead of staying pending.
        var download = context.JSInterop.SetupVoid("NorraRelFarmAwol.downloadText", _ => true);
        download.SetVoidResult();

        var tool = context.Render<HostPayDiscrepanciesGroupView>();
        tool.WaitForAssertion(() => tool.FindAll("button").Single(button => button.TextContent == "Export all differences").Click());

        tool.WaitForAssertion(() => Assert.Single(download.Invocations));
        var call = download.Invocations.Single();
        // Argument 0 is the file name, which must start with this prefix, and argument 1 is the
        // exported text.
        Assert.StartsWith("employment-host-condition-differences-", (string)call.Arguments[0]!);
        Assert.Contains("Ann Lee", (string)call.Arguments[1]!);
        // The one enabled host from ListEnabledHostsAsync and the one row from ScanHostAsync give
        // both counts of 1.
        tool.WaitForAssertion(() => Assert.Contains("Exported 1 affected worker/Host record(s) across 1 enabled Host(s).", tool.Markup));
    }

    [Fact]
    public async Task Employment_ReloadsTheHostsWhenARefreshFollowsAResetFromTheHost()
    {
        var hosts = new HostPay();
        var signal = new Signal();
        await using var context = Create(new WorkspaceSource(), new Commander());
        // Added after Create but before Render, so the page is built with these two instances.
        context.Services.AddSingleton<IHostPayAlignmentSource>(hosts);
        context.Services.AddSingleton<IPeopleGroupsRefresh>(signal);

        var page = context.Render<Employment>();
        page.WaitForAssertion(() => Assert.Contains("Host allocation", page.Markup));

        // The host raises the reset and then the refresh from a thread of its own while the renderer
        // is busy, so the page's work for each waits its turn behind the work in hand.
        await page.InvokeAsync(() =>
        {
            // The signals are raised from a new thread and the thread is joined, which keeps the
            // renderer's dispatcher busy inside this InvokeAsync. Any work the handlers send back
            // to the renderer therefore queues behind it.
            var host = new Thread(() => { signal.Reset(); signal.Refresh(); });
            host.Start();
            host.Join();
        });
        // An empty dispatch queued after that work. Awaiting it lets the queued handler work run
        // first.
        await page.InvokeAsync(() => { });

        // Two list calls in all are expected, across the first render and the reset followed by
        // the refresh.
        Assert.Equal(2, hosts.Lists);
        // The page must still show its host section after the reload.
        page.WaitForAssertion(() => Assert.Contains("Host allocation", page.Markup));
    }

    /// <summary>Stands in for the host's FmsHostPayAlignmentSource.</summary>
    private sealed class HostPay : IHostPayAlignmentSource
    {
        /// <summary>
        /// Counts ListEnabledHostsAsync calls. Only the reload test reads it.
        /// </summary>
        public int Lists { get; private set; }

        public Task<HostPayHostListPayload> ListEnabledHostsAsync(DateOnly from, DateOnly to, CancellationToken cancellationToken = default)
        {
            // Counted before answering, whatever dates are passed.
            Lists++;
            return Task.FromResult(new HostPayHostListPayload([new HostPayHostOption("HOST1", "Host One", 1)]));
        }

        public Task<HostPayHostCountPayload> ScanHostCountsAsync(DateOnly from, DateOnly to, CancellationToken cancellationToken = default) =>
            Task.FromResult(new HostPayHostCountPayload([]));

        /// <summary>
        /// One row for whichever host is scanned, so the export finds one affected worker for each
        /// enabled host.
        /// </summary>
        public Task<PeopleGroupListPayload<HostPayDiscrepancyRow>> ScanHostAsync(string hostCode, DateOnly from, DateOnly to, CancellationToken cancellationToken = default) =>
            Task.FromResult(new PeopleGroupListPayload<HostPayDiscrepancyRow>([
                new HostPayDiscrepancyRow(hostCode, 15, 900, "Ann Lee", 30, "Labour Co", DateTime.Today, "Rate differs", "25.00", "26.00", 1, true, 5)]));
    }

    /// <summary>Stands in for the host's FmsPeopleGroupsRefresh, raising its signals when told.</summary>
    private sealed class Signal : IPeopleGroupsRefresh
    {
        public event Action? RefreshRequested;
        public event Action? ResetRequested;

        /// <summary>
        /// The events are null until a subscriber attaches, and ?.Invoke then raises nothing.
        /// </summary>
        public void Reset() => ResetRequested?.Invoke();
        public void Refresh() => RefreshRequested?.Invoke();
    }

    /// <summary>
    /// A fresh candidate on every read. Its leading 5 is the employee id the assertions expect, and
    /// all its dates are relative to today.
    /// </summary>
    private static EmploymentBulkCandidate Ann => new(5, 900, "Ann Lee", 3, "Labour Co", 30, DateTime.Today.AddDays(-60), false, DateTime.Today.AddDays(-60), DateTime.Today.AddDays(-60), DateTime.Today.AddDays(-30), DateTime.Today.AddDays(-7), DateTime.Today.AddDays(-1), 5);

    /// <summary>Stands in for the host's FmsEmploymentWorkspaceSource.</summary>
    private sealed class WorkspaceSource : IEmploymentWorkspaceSource
    {
        /// <summary>
        /// Each list records the requests the tools send, in call order, for the tests to inspect
        /// afterwards.
        /// </summary>
        public List<EmploymentTerminationPreviewRequest> Terminations { get; } = [];
        public List<EmploymentBulkPreviewRequest> Moves { get; } = [];
        public List<(DateTime From, DateTime Through)> ConditionScans { get; } = [];
        public List<EmploymentConditionsPreviewRequest> ConditionPreviews { get; } = [];
        public List<HostAllocationCohortRequest> Cohorts { get; } = [];
        public List<HostAllocationPreviewRequest> Allocations { get; } = [];
        /// <summary>What each preview waits on before it answers; done unless a test holds it.</summary>
        public Task PreviewGate { get; set; } = Task.CompletedTask;

        /// <summary>
        /// Two contractor options with ids 3 and 4, which the tests pick by value.
        /// </summary>
        public Task<EmploymentBulkOptionsPayload> GetBulkOptionsAsync(CancellationToken cancellationToken = default) =>
            Task.FromResult(new EmploymentBulkOptionsPayload([
                new EmploymentBulkContractorOption(3, "Labour Co", 30, false, DateTime.Today, DateTime.Today),
                new EmploymentBulkContractorOption(4, "Crew Ltd", 40, false, DateTime.Today, DateTime.Today)]));

        /// <summary>
        /// Ignores the cohort, date and contractor, so every scan finds the same single candidate.
        /// </summary>
        public Task<EmploymentBulkCandidatesPayload> GetBulkCandidatesAsync(EmploymentBulkCohort cohort, DateTime from, int? sourceContractorId, CancellationToken cancellationToken = default) =>
            Task.FromResult(new EmploymentBulkCandidatesPayload([Ann]));

        /// <summary>
        /// Records the request before waiting on the gate, so a test can see it even while the
        /// preview is held.
        /// </summary>
        public async Task<EmploymentTerminationPreviewPayload> PreviewTerminationAsync(EmploymentTerminationPreviewRequest request, CancellationToken cancellationToken = default)
        {
            Terminations.Add(request);
            await PreviewGate;
            return new EmploymentTerminationPreviewPayload([new EmploymentTerminationPreviewItem(5, "Ann Lee", 3, "Labour Co", 30, DateTime.Today.AddDays(-60), DateTime.Today, true, false, "Ends today", [])]);
        }

        /// <summary>
        /// Not gated, and it echoes the request's start date into the preview item.
        /// </summary>
        public Task<EmploymentBulkPreviewPayload> PreviewBulkTransitionAsync(EmploymentBulkPreviewRequest request, CancellationToken cancellationToken = default)
        {
            Moves.Add(request);
            return Task.FromResult(new EmploymentBulkPreviewPayload([new EmploymentBulkPreviewItem(5, "Ann Lee", 3, "Labour Co", 4, "Crew Ltd", 40, request.StartDate, "", "", "", null, true, false, "Moves", [])]));
        }

        /// <summary>
        /// Two hosts, HOST1 and HOST2, with FARM1 as home, matching the codes the host allocation
        /// tests select.
        /// </summary>
        public Task<HostAllocationOptionsPayload> GetHostAllocationOptionsAsync(CancellationToken cancellationToken = default) =>
            Task.FromResult(new HostAllocationOptionsPayload([new HostAllocationHostOption("HOST1", "Host One", [7]), new HostAllocationHostOption("HOST2", "Host Two", [7])], HomeOrganisationCode: "FARM1"));

        /// <summary>
        /// Records the request and echoes request.From into the payload.
        /// </summary>
        public Task<HostAllocationCohortPayload> GetHostAllocationCohortAsync(HostAllocationCohortRequest request, CancellationToken cancellationToken = default)
        {
            Cohorts.Add(request);
            return Task.FromResult(new HostAllocationCohortPayload([new HostAllocationCandidate(5, 900, "Ann Lee", 7, DateTime.Today.AddDays(-60), DateTime.Today.AddDays(-1), ["HOST1"], false, null, "Not allocated")], request.From, DateTime.Today));
        }

        public async Task<HostAllocationPreviewPayload> PreviewHostAllocationAsync(HostAllocationPreviewRequest request, CancellationToken cancellationToken = default)
        {
            Allocations.Add(request);
            // Built before the gate is awaited. Its home and target codes match the fixed payload
            // below.
            var readiness = new WorkerIntakeReadiness(default, default, "Ready", [], [], [], [], [], [], 900, 5, null, "FARM1", "HOST2", 7, false);
            await PreviewGate;
            // The request's EmploymentStartDate is echoed into the single item.
            return new HostAllocationPreviewPayload("FARM1", "HOST2", [
                new HostAllocationPreviewItem(5, 900, "Ann Lee", 7, 40, request.EmploymentStartDate, false, true, HostAllocationResolution.Automatic, "Allocates", readiness)]);
        }

        /// <summary>
        /// This and the unused members below throw NotSupportedException if they are ever called.
        /// </summary>
        public Task<HostAllocationHomeGapCountsPayload> GetHomeGapCountsAsync(DateTime from, CancellationToken cancellationToken = default) => throw new NotSupportedException();
        public Task<HostAllocationHomeGapScanPayload> ScanHomeGapsAsync(string hostOrganisationCode, DateTime from, CancellationToken cancellationToken = default) => throw new NotSupportedException();
        public Task<HostAllocationReversePreviewPayload> PreviewReverseAllocationAsync(HostAllocationReversePreviewRequest request, CancellationToken cancellationToken = default) => throw new NotSupportedException();
        /// <summary>
        /// Records the period the tool asks for, which the conditions test checks is last week.
        /// </summary>
        public Task<EmploymentConditionsCandidatesPayload> GetConditionsCandidatesAsync(DateTime periodFrom, DateTime periodThrough, DateTime effectiveDate, int? sourceContractorId, CancellationToken cancellationToken = default)
        {
            ConditionScans.Add((periodFrom, periodThrough));
            return Task.FromResult(new EmploymentConditionsCandidatesPayload([
                new EmploymentConditionsCandidate(5, "Ann Lee", EmploymentConditionsCohortReason.Worked, 3, "Labour Co", 30, DateTime.Today.AddDays(-60), null, null, false, effectiveDate, effectiveDate, DateTime.Today.AddDays(-60), "res", "C", "Level 1", null, 25m, 25m, false, "")],
                periodFrom, periodThrough, effectiveDate));
        }

        /// <summary>
        /// Gated like the other previews, and it answers with one item that moves Level 1 to Level
        /// 2 at the requested effective date.
        /// </summary>
        public async Task<EmploymentConditionsPreviewPayload> PreviewConditionsAsync(EmploymentConditionsPreviewRequest request, CancellationToken cancellationToken = default)
        {
            ConditionPreviews.Add(request);
            await PreviewGate;
            return new EmploymentConditionsPreviewPayload([
                new EmploymentConditionsPreviewItem(5, "Ann Lee", 3, "Labour Co", 30, DateTime.Today.AddDays(-60), request.EffectiveDate, request.EffectiveDate, null, "res", "C", "Level 1", null, "res", "C", "Level 2", null, true, false, "Level up", [])]);
        }

        public Task<EmploymentWorkspaceEmployeeSearchPayload> SearchEmployeesAsync(string search, CancellationToken cancellationToken = default) => throw new NotSupportedException();
        public Task<EmploymentWorkspaceDetailPayload> GetEmployeeAsync(int employeeId, CancellationToken cancellationToken = default) => throw new NotSupportedException();
        public Task<EmployeeEmploymentDeepScanPayload> DeepScanEmployeeAsync(int employeeId, CancellationToken cancellationToken = default) => throw new NotSupportedException();
    }

    /// <summary>Stands in for the host's FmsEmploymentWorkspaceCommander; queued commands finish at once.</summary>
    private sealed class Commander : IEmploymentWorkspaceCommander
    {
        /// <summary>
        /// The queue methods add the preview they are given, except QueueBulkTransitionAsync.
        /// </summary>
        public List<EmploymentTerminationPreviewPayload> QueuedTerminations { get; } = [];
        public List<EmploymentConditionsPreviewPayload> QueuedConditions { get; } = [];
        public List<HostAllocationPreviewPayload> QueuedAllocations { get; } = [];
        public bool CanSubmit => true;
        /// <summary>What each progress poll fails with; nothing unless a test sets it.</summary>
        public Exception? ProgressFailure { get; init; }

        /// <summary>
        /// Succeeds with a new command id and the preview's item count.
        /// </summary>
        public Task<EmploymentBulkQueueResult> QueueTerminationsAsync(EmploymentTerminationPreviewPayload preview, CancellationToken cancellationToken = default)
        {
            QueuedTerminations.Add(preview);
            return Task.FromResult(new EmploymentBulkQueueResult(true, "Queued.", new EmploymentBulkQueuedCommand(Guid.NewGuid(), preview.Items.Count)));
        }

        public Task<EmploymentBulkQueueResult> QueueBulkTransitionAsync(EmploymentBulkPreviewPayload preview, CancellationToken cancellationToken = default) =>
            Task.FromResult(new EmploymentBulkQueueResult(true, "Queued.", new EmploymentBulkQueuedCommand(Guid.NewGuid(), preview.Items.Count)));

        /// <summary>
        /// Returns a finished reply on every poll, or a faulted task carrying ProgressFailure when
        /// a test sets it. Either way the poll never waits.
        /// </summary>
        public Task<HostPayRepairCommandProgress> GetBulkProgressAsync(EmploymentBulkQueuedCommand command, long? afterLogId = null, CancellationToken cancellationToken = default) =>
            ProgressFailure is null
                ? Task.FromResult(new HostPayRepairCommandProgress(command.CommandGuid, false, false, "Done.", 1, ["Employee 5 moved."]))
                : Task.FromException<HostPayRepairCommandProgress>(ProgressFailure);

        /// <summary>
        /// Reports no commands in progress.
        /// </summary>
        public Task<IReadOnlyList<EmploymentBulkQueuedCommand>> FindActiveBulkTransitionsAsync(CancellationToken cancellationToken = default) =>
            Task.FromResult<IReadOnlyList<EmploymentBulkQueuedCommand>>([]);

        public Task<EmploymentBulkQueueResult> QueueHostAllocationAsync(HostAllocationPreviewPayload preview, CancellationToken cancellationToken = default)
        {
            QueuedAllocations.Add(preview);
            return Task.FromResult(new EmploymentBulkQueueResult(true, "Queued.", new EmploymentBulkQueuedCommand(Guid.NewGuid(), preview.Items.Count)));
        }

        /// <summary>
        /// These members throw NotSupportedException if they are ever called.
        /// </summary>
        public Task<EmploymentBulkQueueResult> QueueReverseHostAllocationAsync(HostAllocationHomeGap employee, HostAllocationReverseSelection action, DateTime employmentStartDate, CancellationToken cancellationToken = default) => throw new NotSupportedException();
        public Task<EmploymentBulkQueueResult> QueueHostIdentityCorrectionAsync(CorrectHostAllocationIdentityCommand command, CancellationToken cancellationToken = default) => throw new NotSupportedException();
        public Task<EmploymentBulkQueueResult> QueueHostEmployeeIdentityLinkAsync(LinkHostEmployeeToHomeWorkerCommand command, CancellationToken cancellationToken = default) => throw new NotSupportedException();
        public Task<EmploymentWorkspaceCommandResult> MaterializeLegacyEmploymentAsync(EmploymentWorkspaceDetailPayload detail, CancellationToken cancellationToken = default) => throw new NotSupportedException();
        public Task<EmploymentWorkspaceCommandResult> RemovePayTransitionAsync(int employeeId, DateTime effectiveDate, CancellationToken cancellationToken = default) => throw new NotSupportedException();
        public Task<EmploymentWorkspaceCommandResult> ReconcilePayTimelineAsync(EmploymentPayTimelineReconciliationRequest request, CancellationToken cancellationToken = default) => throw new NotSupportedException();
        public Task<EmploymentWorkspaceCommandResult> PrepareConditionsComparisonAsync(int homeEmployeeId, int expectedEmployerId, CancellationToken cancellationToken = default) => throw new NotSupportedException();

        public Task<EmploymentBulkQueueResult> QueueConditionsAsync(EmploymentConditionsPreviewPayload preview, CancellationToken cancellationToken = default)
        {
            QueuedConditions.Add(preview);
            return Task.FromResult(new EmploymentBulkQueueResult(true, "Queued.", new EmploymentBulkQueuedCommand(Guid.NewGuid(), preview.Items.Count)));
        }
    }

    /// <summary>Stands in for the host's FmsEmploymentAlignmentSource and FmsEmploymentAlignmentRepairer.</summary>
    private sealed class Alignment : IEmploymentAlignmentSource, IEmploymentAlignmentRepairer
    {
        /// <summary>
        /// Collects the rows passed to RepairAsync, across all calls.
        /// </summary>
        public List<EmploymentTimelineIssueRow> Repaired { get; } = [];
        public bool CanRepair => true;

        /// <summary>
        /// One scope, FARM1, which the repair test clicks as the only chip.
        /// </summary>
        public Task<EmploymentAlignmentScopeListPayload> ListScopesAsync(DateOnly from, DateOnly to, CancellationToken cancellationToken = default) =>
            Task.FromResult(new EmploymentAlignmentScopeListPayload([new EmploymentAlignmentScopeOption("FARM1", "Farm One", true, 2)]));

        public Task<EmploymentAlignmentScopeCountPayload> ScanScopeCountsAsync(DateOnly from, DateOnly to, CancellationToken cancellationToken = default) =>
            Task.FromResult(new EmploymentAlignmentScopeCountPayload([]));

        /// <summary>
        /// One issue row for employee 5 in whichever scope is scanned.
        /// </summary>
        public Task<PeopleGroupListPayload<EmploymentTimelineIssueRow>> ScanScopeAsync(string organisationCode, DateOnly from, DateOnly to, CancellationToken cancellationToken = default) =>
            Task.FromResult(new PeopleGroupListPayload<EmploymentTimelineIssueRow>([
                new EmploymentTimelineIssueRow(organisationCode, 5, "Ann", "Lee", "", "Labour Co", "", 900, "No employment covers recorded work", DateTime.Today, null, null, 1)]));

        /// <summary>
        /// Records every row and reports success with the row count.
        /// </summary>
        public Task<HostPayRepairResult> RepairAsync(IReadOnlyCollection<EmploymentTimelineIssueRow> rows, CancellationToken cancellationToken = default)
        {
            Repaired.AddRange(rows);
            return Task.FromResult(new HostPayRepairResult(true, 1, rows.Count));
        }

        public Task<HostPayRepairCommandProgress> GetProgressAsync(HostPayRepairCommand command, long? afterLogId = null, CancellationToken cancellationToken = default) => throw new NotSupportedException();

        /// <summary>
        /// Reports no repairs in progress.
        /// </summary>
        public Task<IReadOnlyList<HostPayRepairCommand>> FindActiveRepairsAsync(CancellationToken cancellationToken = default) =>
            Task.FromResult<IReadOnlyList<HostPayRepairCommand>>([]);
    }
}
