using Bunit;
using Microsoft.Extensions.DependencyInjection;
using MiniExcelLibs;
using NorraRel.Farm.Components.Picking;
using NorraRel.Farm.Contracts;
using NorraRel.Farm.Pages;
using NorraRel.Farm.Services;
using NorraRel.Services;
using Talredex.Central;
using Xunit;
using Yummy.Dashboard;
using Yummy.Packing.PunnetIssue;
using Yummy.Performance;
using Yummy.Picking;
using Yummy.Types;
using Yummy.Work;
using static Program.Tests.FarmRulesTests;

namespace Program.Tests;

/// <summary>
/// The farm pages' jobs, rendered with the Farm services (the module's own ones, and doubles of
/// the host's Fms* services) over the workspace platform of the NorraRel test host.
/// </summary>
public class FarmPagesTests
{
    private static readonly OrgSumm Farm = new("FARM1", "Farm One", "F1", "FarmDb");

    /// <summary>
    /// Resolving the selection state builds the service provider, so the test's registrations go in
    /// first. The no-op diagnostics go in before them, so a test can register its own.
    /// </summary>
    private static BunitContext Create(Action<IServiceCollection> register)
    {
        var context = NorraRelTestHost.Create(new TestWorkspaceSession { IsSignedIn = true }, Farm);
        context.Services.AddScoped<IFarmPageDiagnostics, NoOpFarmPageDiagnostics>();
        register(context.Services);
        context.Services.GetRequiredService<OrganisationSelectionState>().Select(Farm);
        return context;
    }

    [Fact]
    public async Task Production_LoadsTheSeasonWithTodaysPrediction_AndExportsTheDailyReport()
    {
        // Three earlier days pack 165 kg from 200 kg harvested. Today's 200 kg at that same ratio
        // gives the 165 kg projection asserted below.
        var packed = new[] { Packed(-1, 80m), Packed(-2, 45m), Packed(-3, 40m), Packed(0, 30m, employeeId: 2) };
        await using var context = Create(services =>
        {
            services.AddSingleton<IPackingProductionSeasonQuery>(new SeasonQuery(PackingRead(packed)));
            services.AddSingleton<IHarvestProductionSeasonQuery>(new HarvestQuery([Harvest(-1, 100m), Harvest(-2, 50m), Harvest(-3, 50m), Harvest(0, 200m)]));
            services.AddSingleton<IProductionPredictionActivityQuery, ActivityQuery>();
            services.AddScoped<IPackingProductionPredictionEngine, BasicPackingProductionPredictionEngine>();
        });
        // Any arguments are accepted; every export call is recorded for inspection.
        var download = context.JSInterop.SetupVoid("NorraRelFarmPickingResources.download", _ => true);

        var page = context.Render<Production>();

        page.WaitForAssertion(() => Assert.Contains("165 kg projected from 200 kg harvested", page.Find(".production-prediction-projected").TextContent));
        // The total includes today's packing: 80 + 45 + 40 + 30 = 195.
        Assert.Equal("195 kg", page.Find(".production-total-kgs").TextContent);
        page.Find(".production-export-daily").Click();
        page.WaitForAssertion(() => Assert.Single(download.Invocations));
        var call = download.Invocations.Single();
        // The name uses the farm code in lower case and the current year.
        Assert.Equal($"production-daily-farm1-{DateTime.Today.Year}.csv", call.Arguments[0]);
        // The export starts with a byte order mark, which would otherwise become part of the first
        // header name.
        var csv = System.Text.Encoding.UTF8.GetString(Convert.FromBase64String((string)call.Arguments[1]!)).TrimStart('\uFEFF');
        // The CSV is expected to use the platform's newline.
        var lines = csv.Split(Environment.NewLine, StringSplitOptions.RemoveEmptyEntries);
        Assert.StartsWith("Date,Day,DivisionCode,DivisionName,LocationId,LocationName,KgsPacked,PackerCount", lines[0]);
        // One header line plus one line for each of the four packed days.
        Assert.Equal(5, lines.Length);
    }

    [Fact]
    public async Task Production_DailyReportCountsAUnitWrittenInTwoCasesOnce()
    {
        // Both rows fall on the same day, and the second row's unit differs only in letter case.
        var packed = new[] { Packed(-1, 80m), Packed(-1, 40m, employeeId: 2, unit: "PUNNET") };
        await using var context = Create(services =>
        {
            services.AddSingleton<IPackingProductionSeasonQuery>(new SeasonQuery(PackingRead(packed)));
            services.AddSingleton<IHarvestProductionSeasonQuery>(new HarvestQuery([]));
            services.AddSingleton<IProductionPredictionActivityQuery, ActivityQuery>();
            services.AddScoped<IPackingProductionPredictionEngine, BasicPackingProductionPredictionEngine>();
        });
        var download = context.JSInterop.SetupVoid("NorraRelFarmPickingResources.download", _ => true);

        var page = context.Render<Production>();
        page.WaitForAssertion(() => Assert.Equal("120 kg", page.Find(".production-total-kgs").TextContent));
        // The export is disabled until loading ends, so the click waits for it.
        page.WaitForAssertion(() => Assert.False(page.Find(".production-export-daily").HasAttribute("disabled")));
        page.Find(".production-export-daily").Click();
        page.WaitForAssertion(() => Assert.Single(download.Invocations));
        var csv = System.Text.Encoding.UTF8.GetString(Convert.FromBase64String((string)download.Invocations.Single().Arguments[1]!)).TrimStart('\uFEFF');
        var lines = csv.Split(Environment.NewLine, StringSplitOptions.RemoveEmptyEntries);
        // One outer and one inner column for the unit, each holding both rows' counts once.
        Assert.Equal(13, lines[0].Split(',').Length);
        Assert.EndsWith(",60,480", lines[1]);
    }

    [Fact]
    public async Task BlocksSetup_PlansTheNextPeriodAndMovesABoundary()
    {
        var cultivar = Guid.NewGuid();
        var from = new DateOnly(2025, 7, 1);
        var to = new DateOnly(2026, 7, 1);
        // The older period ends on the day the current one starts. That shared date is the
        // boundary moved later.
        var older = new BlocksSetupPeriod(10, from.AddYears(-1), from, "Gala", CultivarId: cultivar);
        var current = new BlocksSetupPeriod(11, from, to, "Gala", PlantCount: 400, CultivarId: cultivar);
        // The periods are listed newest first.
        var block = new BlocksSetupBlock(1, "North 1", 5, "North", 0, 0, [current, older]);
        // Only the group starting on the current period's start date is shown, so the plan copies
        // that period.
        var group = BlocksSetupPeriodGrouping.Calculate([block]).Single(g => g.EffectiveDate == from);
        var query = new BlocksQuery(new BlocksSetupIndexSnapshot(DateTimeOffset.Now, [new BlocksSetupLocation(5, "North", 7)], [group]))
        {
            // This snapshot is what opening the group loads.
            Group = new BlocksSetupGroupSnapshot(group, [block], [])
        };
        var planner = new Planner();
        var adjuster = new Adjuster();
        await using var context = Create(services =>
        {
            services.AddSingleton<IBlocksSetupPageQuery>(query);
            services.AddSingleton<IBlocksSetupPeriodPlanner>(planner);
            services.AddSingleton<IBlocksSetupBoundaryAdjuster>(adjuster);
            services.AddSingleton<IBlocksSetupPageRefresh, Refresh>();
        });

        var page = context.Render<BlocksSetup>();
        page.WaitForElement(".blocks-setup-groups button").Click();
        page.WaitForElement(".blocks-setup-plan-apply").Click();

        var request = Assert.Single(planner.Requests);
        // The next period starts when the current one expires and runs one more year.
        Assert.Equal((from, to, to, to.AddYears(1)), (request.SourceEffectiveDate, request.SourceExpiryDate, request.TargetEffectiveDate, request.TargetExpiryDate));
        var item = Assert.Single(request.Items);
        Assert.Equal((11, 1, 400, cultivar), (item.SourceBlockId, item.FieldNumber, item.Values.PlantCount, item.Values.CultivarId));
        // A successful plan invalidates the page query once.
        Assert.Equal(1, query.Invalidations);

        page.WaitForElement(".blocks-setup-groups button").Click();
        // The boundary is moved three days later, into the current period.
        page.WaitForElement(".blocks-setup-boundary input").Change(from.AddDays(3).ToString("yyyy-MM-dd"));
        // The apply control only appears after a preview, so preview comes first.
        page.Find(".blocks-setup-boundary-preview").Click();
        page.WaitForElement(".blocks-setup-boundary-apply").Click();

        var moved = Assert.Single(adjuster.Applied);
        // The previous block is the older period's 10 and the target is the current period's 11.
        Assert.Equal(new BlocksSetupBoundaryRequest(10, 11, from, from.AddDays(3)), moved);
        page.WaitForAssertion(() => Assert.Contains("Moved 4 pick records.", page.Markup));
    }

    [Fact]
    public async Task PickingResources_ExportsTheSelectedListAsAWorkbook()
    {
        // The header repeats "Row", so the workbook is read without a header row. Otherwise the
        // duplicate names would collide as keys.
        var list = new PickingResourceList("rows", "Rows: North", ["Row", "Block", "Row"], [["1", "North 1", "a"], ["2", "North 2", "b"]]);
        await using var context = Create(services =>
            services.AddSingleton<IPickingResourcesPageQuery>(new ResourcesQuery(new PickingResourcesPageSnapshot(DateTimeOffset.Now, [list]))));
        var download = context.JSInterop.SetupVoid("NorraRelFarmPickingResources.download", _ => true);

        var page = context.Render<PickingResourcesContent>();
        // The export button only appears after loading, so finding and clicking are retried
        // together.
        page.WaitForAssertion(() => page.FindAll("button").Single(button => button.TextContent.Trim() == "Export XLSX").Click());

        page.WaitForAssertion(() => Assert.Single(download.Invocations));
        var call = download.Invocations.Single();
        // The name is the farm's short code in lower case, then the list's key.
        Assert.Equal("f1-rows.xlsx", call.Arguments[0]);
        using var workbook = new MemoryStream(Convert.FromBase64String((string)call.Arguments[1]!));
        // A colon is not allowed in a worksheet name, so the title's colon comes out as a dash.
        Assert.Equal(["Rows- North"], MiniExcel.GetSheetNames(workbook));
        var rows = workbook.Query(useHeaderRow: false).Cast<IDictionary<string, object>>().Select(row => row.Values.Select(value => value?.ToString()).ToArray()).ToArray();
        Assert.Equal(["Row", "Block", "Row"], rows[0]);
        // Row 0 is the header, so row 2 is the second data row.
        Assert.Equal(["2", "North 2", "b"], rows[2]);
    }

    [Fact]
    public async Task PickingSessions_LoadsTheLastWeek_ListsTheSelectedSessionsFastestPickersFirst_AndExportsThem()
    {
        var session = new PickSession(12, "Morning", DateTime.Today, "D1", "Berries", 5, "North", 3, "Picking", 3, "Labour Co", [], 2, DateTimeOffset.Now.AddHours(-4), null, true, "piece", WorkSourceTable.PickRecord);
        // Over four clocked hours these give 10 and 15 kg per hour, so Bob is listed first.
        var query = new SessionsQuery([session], [Picker(1, "Ann Lee", 40m), Picker(2, "Bob Kay", 60m)]);
        await using var context = Create(services => services.AddSingleton<IPickingSessionsPageQuery>(query));
        var download = context.JSInterop.SetupVoid("NorraRelFarmPickingResources.download", _ => true);

        var page = context.Render<PickingSessionsContent>();
        page.WaitForElement(".session-list-panel tbody tr").Click();
        page.WaitForAssertion(() => Assert.Equal(["Bob Kay", "Ann Lee"], page.FindAll(".picker-list-panel tbody tr td:first-child").Select(cell => cell.TextContent)));
        page.FindAll("button").Single(button => button.TextContent.Trim() == "Export Performance").Click();

        // The last week is seven days ending today, both ends included. Exactly one load is
        // expected.
        Assert.Equal((DateOnly.FromDateTime(DateTime.Today.AddDays(-6)), DateOnly.FromDateTime(DateTime.Today)), Assert.Single(query.Ranges));
        // The page passes the listed session instance itself, not a copy.
        Assert.Same(session, Assert.Single(query.Selected));
        page.WaitForAssertion(() => Assert.Single(download.Invocations));
        var call = download.Invocations.Single();
        Assert.Equal($"picking-session-{DateTime.Today:yyyy-MM-dd}-performance.xlsx", call.Arguments[0]);
        using var workbook = new MemoryStream(Convert.FromBase64String((string)call.Arguments[1]!));
        var rows = workbook.Query(useHeaderRow: false).Cast<IDictionary<string, object>>().Select(row => row.Values.Select(value => value?.ToString()).ToArray()).ToArray();
        // Column 9 carries kilograms per hour: Bob's 60 kg over four hours is 15.
        Assert.Equal(("Kgs Per Hour", "Bob Kay", "15"), (rows[0][9], rows[1][1], rows[1][9]));
    }

    /// <summary>A picker who picked the given kilograms over four clocked hours.</summary>
    private static PerfPicker Picker(int employeeId, string name, decimal kgs) =>
        new(employeeId, name, 3, null, "Labour Co", [new PerfWorkerUnit(1, "Bin", [new PayVariantQuantity(0, "Kgs", kgs)], 0, 1m)], [],
            [new WorkerTime(null, DateTime.Today.AddHours(8), DateTime.Today.AddHours(12), 0m, true, true, true)], 25m, "C", null, 0, null, true, true);

    [Fact]
    public async Task DashboardTabs_OverviewShowsTodayAndAwolMutesAWorker()
    {
        var awol = new AwolDashboardSummaryPayload(DateOnly.FromDateTime(DateTime.Today), DateOnly.FromDateTime(DateTime.Today.AddDays(-13)), DateOnly.FromDateTime(DateTime.Today), 1, 1, 12,
            [new AwolContractorSummary(3, "Labour Co", true, false, 12, 11, 1)],
            [new AwolWorkerRow(3, "Labour Co", 42, "Ann Lee", "W42", DateOnly.FromDateTime(DateTime.Today), 6, 3, DateOnly.FromDateTime(DateTime.Today.AddDays(-2)), 1)]);
        var suppressions = new Suppressions();
        await using var context = Create(services =>
        {
            // This query returns no dashboard data, so the overview shows its no-query message.
            services.AddScoped<IFarmOperationsDashboardQuery, EmptyFarmOperationsDashboardQuery>();
            services.AddSingleton<IFarmAwolDashboardQuery>(new AwolQuery(awol));
            services.AddSingleton<IAwolSuppressionManagementService>(suppressions);
        });
        var opened = 0;

        var overview = context.Render<HomeOverview>(parameters => parameters.Add(p => p.OnOpenAwol, () => opened++));
        overview.WaitForAssertion(() => Assert.Contains("Dashboard query not registered", overview.Markup));
        overview.Find(".home-overview-open-awol").Click();
        Assert.Equal(1, opened);

        var tab = context.Render<AwolDrillIn>(parameters => parameters.Add(p => p.Embedded, true));
        tab.WaitForAssertion(() => Assert.Contains("Ann Lee", tab.Markup));
        tab.Find(".awol-mute-worker").Click();

        var (organisation, rule) = Assert.Single(suppressions.Created);
        Assert.Equal("FARM1", organisation.Code);
        // Muting a worker from the row creates an employee-scope rule for that row's contractor 3
        // and employee 42.
        Assert.Equal((AwolSuppressionRuleScope.Employee, 3, 42), (rule.Scope, rule.ContractorId, rule.EmployeeId));
        // The page shows the message returned by the service.
        tab.WaitForAssertion(() => Assert.Contains("Muted Ann.", tab.Markup));
    }

    /// <summary>Stands in for the host's FmsPackingProductionSeasonQuery.</summary>
    private sealed class SeasonQuery(PunnetPackingSeasonPerformanceWindowRead read) : IPackingProductionSeasonQuery
    {
        /// <summary>
        /// The organisation and season are ignored; every call returns the same read.
        /// </summary>
        public Task<PunnetPackingSeasonPerformanceWindowRead?> GetSeasonPerformanceAsync(OrgSumm organisation, YummySeason season, CancellationToken cancellationToken = default) =>
            Task.FromResult<PunnetPackingSeasonPerformanceWindowRead?>(read);
    }

    /// <summary>Stands in for the host's picking sessions query.</summary>
    private sealed class SessionsQuery(IReadOnlyList<PickSession> sessions, IReadOnlyList<PerfPicker> pickers) : IPickingSessionsPageQuery
    {
        public List<(DateOnly Start, DateOnly End)> Ranges { get; } = [];
        public List<PickSession> Selected { get; } = [];

        public Task<IReadOnlyList<PickSession>> GetSessionsAsync(OrgSumm organisation, DateOnly startDate, DateOnly endDate, CancellationToken cancellationToken = default)
        {
            // Each load's date range is recorded so the test can check what the page asked for.
            Ranges.Add((startDate, endDate));
            return Task.FromResult(sessions);
        }

        public Task<IReadOnlyList<PerfPicker>> GetPickerPerformanceAsync(OrgSumm organisation, PickSession session, CancellationToken cancellationToken = default)
        {
            Selected.Add(session);
            return Task.FromResult(pickers);
        }
    }

    /// <summary>Stands in for the host's FmsBlocksSetupPeriodPlanner.</summary>
    private sealed class Planner : IBlocksSetupPeriodPlanner
    {
        public List<BlocksSetupPlanRequest> Requests { get; } = [];
        /// <summary>
        /// Always true, so the page is never told that planning is unavailable.
        /// </summary>
        public bool CanPlan => true;

        public Task<BlocksSetupPlanResult> ApplyAsync(BlocksSetupPlanRequest request, CancellationToken cancellationToken = default)
        {
            Requests.Add(request);
            return Task.FromResult(new BlocksSetupPlanResult(true, "Created the planned Block period batch.", request.Items.Count));
        }
    }

    /// <summary>Stands in for the host's blocks refresh signal.</summary>
    private sealed class Refresh : IBlocksSetupPageRefresh
    {
        /// <summary>
        /// Subscriptions are discarded and the event is never raised. The page reloads only through
        /// its own actions.
        /// </summary>
        public event Action? RefreshRequested { add { } remove { } }
    }

    /// <summary>Stands in for the host's FmsBlocksSetupBoundaryAdjuster.</summary>
    private sealed class Adjuster : IBlocksSetupBoundaryAdjuster
    {
        public List<BlocksSetupBoundaryRequest> Applied { get; } = [];
        public bool CanAdjust => true;

        public Task<BlocksSetupBoundaryPreview?> PreviewAsync(BlocksSetupBoundaryRequest request, CancellationToken cancellationToken = default) =>
            Task.FromResult<BlocksSetupBoundaryPreview?>(new BlocksSetupBoundaryPreview(request, 1, "North 1", "North 1", request.CurrentBoundary, request.ProposedBoundary, request.TargetBlockId, request.PreviousBlockId, 4, 0, 0, 0, 0, []));

        public Task<BlocksSetupBoundaryResult> ApplyAsync(BlocksSetupBoundaryRequest request, CancellationToken cancellationToken = default)
        {
            Applied.Add(request);
            return Task.FromResult(new BlocksSetupBoundaryResult(true, "Moved 4 pick records.", 4));
        }
    }

    /// <summary>Stands in for the host's picking resources query.</summary>
    private sealed class ResourcesQuery(PickingResourcesPageSnapshot snapshot) : IPickingResourcesPageQuery
    {
        public Task<PickingResourcesPageSnapshot> GetAsync(OrgSumm organisation, CancellationToken cancellationToken = default) => Task.FromResult(snapshot);
    }

    /// <summary>Stands in for the host's FmsFarmAwolDashboardQuery.</summary>
    private sealed class AwolQuery(AwolDashboardSummaryPayload summary) : IFarmAwolDashboardQuery
    {
        public Task<AwolDashboardSummaryPayload> GetSummaryAsync(OrgSumm organisation, DateOnly workDate, CancellationToken cancellationToken = default) => Task.FromResult(summary);
    }

    /// <summary>Stands in for the host's FmsAwolSuppressionManagementService.</summary>
    private sealed class Suppressions : IAwolSuppressionManagementService
    {
        public List<(OrgSumm Organisation, AwolCreateSuppressionRuleRequest Request)> Created { get; } = [];

        /// <summary>
        /// Empty preferences, so no worker starts muted.
        /// </summary>
        public Task<AwolSuppressionPreferences> GetPreferencesAsync(OrgSumm organisation, CancellationToken cancellationToken = default) => Task.FromResult(AwolSuppressionPreferences.Empty);

        public Task<AwolSuppressionCommandResult> CreateRuleAsync(OrgSumm organisation, AwolCreateSuppressionRuleRequest request, CancellationToken cancellationToken = default)
        {
            Created.Add((organisation, request));
            return Task.FromResult(AwolSuppressionCommandResult.Ok("Muted Ann."));
        }

        /// <summary>
        /// Unmuting always fails; no test here unmutes.
        /// </summary>
        public Task<AwolSuppressionCommandResult> UnmuteRuleAsync(OrgSumm organisation, Guid ruleId, CancellationToken cancellationToken = default) => Task.FromResult(AwolSuppressionCommandResult.Fail("No."));
    }
}
