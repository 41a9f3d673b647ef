/*
 * Renders the Work module's host activity, timesheet and report pages in bUnit over query doubles,
 * and checks both what the pages request and what they export. Each test registers its double
 * through SignedIn, which also selects the labour organisation, then drives the page and reads the
 * recorded requests. Downloads go through a JS module whose calls bUnit captures, so file names
 * and CSV text can be asserted, including the escaping of a worker name that holds quotes.
 */
using Bunit;
using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.DependencyInjection;
using NorraRel.Services;
using NorraRel.Work.Navigation;
using NorraRel.Work.Pages;
using Talredex;
using Talredex.Central;
using Talredex.Work.Activity;
using Talredex.Work.Reports;
using Talredex.Work.Sessions;
using Talredex.Work.Time;
using Talredex.Work.Timesheets;
using Xunit;

namespace Program.Tests;

public class WorkPagesTests
{
    /// <summary>
    /// The home organisation the pages must send as HomeOrgCode; the doubles always answer with a
    /// different host, HOST1.
    /// </summary>
    private static readonly OrgSumm HomeOrg = new("LABOUR", "Labour Co", "LC", "FarmDb");
    /// <summary>
    /// The module the pages import for downloads; tests that export set up its downloadCsv or
    /// downloadStream so bUnit records the call arguments.
    /// </summary>
    private const string WorkExport = "./_content/NorraRel.Work/workExport.js";

    private static BunitContext SignedIn<TQuery>(TQuery query) where TQuery : class
    {
        var context = NorraRelTestHost.Create(new TestWorkspaceSession { IsSignedIn = true }, HomeOrg);
        // Registering under every interface lets the page resolve the double by whichever contract
        // it injects.
        foreach (var contract in typeof(TQuery).GetInterfaces())
            context.Services.AddSingleton(contract, query);
        // Selecting before rendering means the first load already carries LABOUR.
        context.Services.GetRequiredService<OrganisationSelectionState>().Select(HomeOrg);
        return context;
    }

    /// <summary>
    /// The embedded quotes test CSV escaping: Ann "A" must be written as "Ann ""A""", with each
    /// quote doubled.
    /// </summary>
    private static WorkParticipantIdentity Ann => new()
    {
        Key = new WorkParticipantKey { OrganisationCode = "HOST1", EmployeeId = 5 },
        Name = "Ann \"A\"",
        Employer = new EmployerDisplay { EmployerId = 7, Name = "Labour Co" }
    };

    [Fact]
    public async Task HostActivity_LoadsLastWeekAndExportsASessionsWorkers()
    {
        var query = new TestWorkActivityQuery();
        await using var context = SignedIn(query);
        var export = context.JSInterop.SetupModule(WorkExport);
        export.SetupVoid("downloadCsv", _ => true).SetVoidResult();

        var page = context.Render<HostActivity>();
        // The first load happens on render, and the double returns one session.
        page.WaitForAssertion(() => Assert.Single(page.FindAll(".session-summary")));
        Assert.Equal("LABOUR", query.Requests[0].HomeOrgCode);

        page.FindAll("button").Single(button => button.TextContent == "Last week").Click();
        // Days since Monday: (DayOfWeek + 6) % 7 maps Monday (1) to 0 and Sunday (0) to 6, so a
        // Sunday run steps back six days to that week's Monday.
        var monday = DateOnly.FromDateTime(DateTime.Today).AddDays(-(((int)DateTime.Today.DayOfWeek + 6) % 7));
        // Last week runs from the Monday seven days earlier through the Sunday before this Monday.
        page.WaitForAssertion(() => Assert.Equal(monday.AddDays(-7), query.Requests[^1].StartDate));
        Assert.Equal(monday.AddDays(-1), query.Requests[^1].EndDate);

        // Opening the session asks for its workers, and the request carries the session's source
        // id "42".
        page.Find(".session-summary").Click();
        page.WaitForAssertion(() => Assert.Contains("Ann", page.Markup));
        Assert.Equal("42", query.WorkerRequests.Single().SessionIdentity.SourceSessionId);
        page.FindAll("button").Single(button => button.TextContent == "CSV").Click();

        var download = export.Invocations["downloadCsv"].Single();
        // The file name holds the host code, the requested start date (the session's work date)
        // and the session id.
        Assert.Equal($"host-activity-HOST1-{monday.AddDays(-7):yyyy-MM-dd}-42.csv", download.Arguments[0]);
        var lines = ((string)download.Arguments[1]!).Split(Environment.NewLine, StringSplitOptions.RemoveEmptyEntries);
        Assert.StartsWith("\"OrganisationCode\",\"Date\",\"EmployeeId\",\"Worker\"", lines[0]);
        Assert.StartsWith($"\"HOST1\",\"{monday.AddDays(-7):yyyy-MM-dd}\",\"5\",\"Ann \"\"A\"\"\"", lines[1]);
    }

    [Fact]
    public async Task Timesheets_LoadsACustomRangeAndExportsTheVisibleRows()
    {
        var query = new TestTimesheetQuery();
        await using var context = SignedIn(query);
        var export = context.JSInterop.SetupModule(WorkExport);
        export.SetupVoid("downloadCsv", _ => true).SetVoidResult();

        var page = context.Render<Timesheets>();
        // The page loads once on render, before the range is edited.
        page.WaitForAssertion(() => Assert.Single(query.Requests));
        // The first date field is the start and the second is the end, as the request assertions
        // confirm.
        page.FindAll(".date-fields input")[0].Change("2026-03-02");
        page.FindAll(".date-fields input")[1].Change("2026-03-04");
        page.FindAll("button.timesheet-action").Single(button => button.TextContent == "Refresh").Click();

        // Waits on the end date, then checks the start from the same last request.
        page.WaitForAssertion(() => Assert.Equal(new DateOnly(2026, 3, 4), query.Requests[^1].EndDate));
        Assert.Equal(new DateOnly(2026, 3, 2), query.Requests[^1].StartDate);
        page.WaitForAssertion(() => Assert.Contains("Ann", page.Markup));
        page.FindAll("button").Single(button => button.TextContent == "CSV").Click();

        var download = export.Invocations["downloadCsv"].Single();
        // The timesheet file name covers all hosts plus the chosen start and end dates.
        Assert.Equal("timesheets-all-hosts-2026-03-02-2026-03-04.csv", download.Arguments[0]);
        Assert.Contains("Ann \"\"A\"\"", (string)download.Arguments[1]!);
    }

    [Fact]
    public async Task Timesheets_OpensTheSessionThatAHostActivityLinkNames()
    {
        var query = new TestTimesheetQuery();
        await using var context = SignedIn(query);
        var identity = new WorkSessionIdentity
        {
            OrganisationCode = "HOST1",
            Source = new WorkSessionSource { System = "FarmDb", Kind = "TeamPick" },
            WorkDate = new DateOnly(2026, 3, 3),
            Title = "Rows 1&2 \"north\"",
            DivisionCode = "D1",
            LocationId = "9"
        };
        // The link carries the session's host, date and title, including & and quotes, so its
        // encoding must round-trip.
        var link = WorkSessionNavigation.TimesheetsUri(identity);
        // Navigating before rendering lets the page read the session from the current URI on its
        // first load.
        context.Services.GetRequiredService<NavigationManager>().NavigateTo(link);

        var page = context.Render<Timesheets>();

        page.WaitForAssertion(() => Assert.Single(query.Requests));
        // The request narrows to the link's host and to its single work date.
        Assert.Equal(["HOST1"], query.Requests[0].OrganisationCodes);
        Assert.Equal(identity.WorkDate, query.Requests[0].StartDate);
        Assert.Equal(identity.WorkDate, query.Requests[0].EndDate);
        // The markup is HTML-encoded, so the title's & appears as &amp;.
        Assert.Contains("Rows 1&amp;2", page.Markup);
    }

    [Fact]
    public async Task Timesheets_RejectsAnInvertedRangeWithoutQuerying()
    {
        var query = new TestTimesheetQuery();
        await using var context = SignedIn(query);

        var page = context.Render<Timesheets>();
        page.WaitForAssertion(() => Assert.Single(query.Requests));
        page.FindAll(".date-fields input")[0].Change("2026-03-04");
        page.FindAll(".date-fields input")[1].Change("2026-03-02");
        page.FindAll("button.timesheet-action").Single(button => button.TextContent == "Refresh").Click();

        // Still only the one request from render: the inverted range is refused before any query.
        Assert.Single(query.Requests);
        Assert.Contains("The end date must not be earlier than the start date.", page.Markup);
        // The markup shows the error and no row for Ann, even though the first load returned one.
        Assert.DoesNotContain("Ann", page.Markup);
    }

    [Fact]
    public async Task WorkReports_DownloadsTheChosenBundle()
    {
        var query = new TestReportQuery();
        await using var context = SignedIn(query);
        var export = context.JSInterop.SetupModule(WorkExport);
        export.SetupVoid("downloadStream", _ => true).SetVoidResult();

        var page = context.Render<WorkReports>();
        // The select's option values are the enum member names.
        page.Find("select").Change(WorkReportArtifactKind.WorkerSessionCsv.ToString());
        page.Find("button.report-download").Click();

        page.WaitForAssertion(() => Assert.Single(export.Invocations["downloadStream"]));
        var download = export.Invocations["downloadStream"].Single();
        Assert.Equal("work-reports.zip", download.Arguments[0]);
        Assert.Equal("application/zip", download.Arguments[1]);
        // The request carries the chosen kind and the home organisation code.
        Assert.Equal(WorkReportArtifactKind.WorkerSessionCsv, query.Requests.Single().ArtifactKind);
        Assert.Equal("LABOUR", query.Requests.Single().HomeOrgCode);
        // The host name comes from the bundle manifest.
        Assert.Contains("Host One", page.Markup);
    }

    /// <summary>Stands in for the host's web query: one host with one session, and its worker.</summary>
    private sealed class TestWorkActivityQuery : IWorkActivityQuery
    {
        public List<WorkActivityRequest> Requests { get; } = [];
        public List<WorkSessionWorkersRequest> WorkerRequests { get; } = [];

        public Task<Result<WorkActivitySnapshot>> GetHostFarmActivityAsync(WorkActivityRequest request)
        {
            Requests.Add(request);
            // The work date follows the requested start, so each range change yields a session on
            // its first day; source id 42 matches the key's SessionId.
            var identity = new WorkSessionIdentity
            {
                OrganisationCode = "HOST1",
                Source = new WorkSessionSource { System = "FarmDb", Kind = "Timesheet" },
                SourceSessionId = "42",
                WorkDate = request.StartDate,
                Title = "Picking"
            };
            var session = new WorkSessionSummary
            {
                Session = new WorkSessionContext { Identity = identity, Title = "Picking" },
                Key = new WorkSessionKey { OrganisationCode = "HOST1", SessionId = 42, WorkDate = request.StartDate.ToDateTime(TimeOnly.MinValue), SourceTable = WorkSessionSourceTable.Timesheet },
                Title = "Picking"
            };
            var snapshot = new WorkActivitySnapshot
            {
                StartDate = request.StartDate,
                EndDate = request.EndDate,
                Summary = new WorkActivitySummary { SessionCount = 1, ActiveSessionCount = 1, WorkerCount = 1 },
                Hosts = [new OrganisationWorkActivityResult
                {
                    Organisation = new OrganisationDisplay { Code = "HOST1", Name = "Host One" },
                    Status = WorkActivityHostStatus.Loaded,
                    Sessions = [session]
                }]
            };
            return Task.FromResult(Result.Succeed(snapshot));
        }

        public Task<Result<WorkSessionWorkersResult>> GetSessionWorkersAsync(WorkSessionWorkersRequest request)
        {
            WorkerRequests.Add(request);
            return Task.FromResult(Result.Succeed(new WorkSessionWorkersResult
            {
                SessionIdentity = request.SessionIdentity,
                SessionKey = request.SessionKey,
                Workers = [new WorkSessionWorker { Participant = Ann, EmployeeId = 5, Name = "Ann \"A\"" }]
            }));
        }
    }

    /// <summary>Stands in for the host's timesheet web query: one record on the first day asked for.</summary>
    private sealed class TestTimesheetQuery : IWorkTimesheetQuery
    {
        public List<WorkTimesheetRequest> Requests { get; } = [];

        public Task<Result<WorkTimesheetSnapshot>> GetTimesheetsAsync(WorkTimesheetRequest request)
        {
            Requests.Add(request);
            // One record dated on the requested start date, with Ann as participant, so export
            // escaping is exercised.
            var record = new WorkTimesheetRecord
            {
                Identity = new WorkTimesheetIdentity { OrganisationCode = "HOST1" },
                WorkDate = request.StartDate,
                Participant = Ann,
                Time = new WorkTimeSegment { HoursClocked = 8, HoursWorked = 7.5m, State = WorkTimeState.Complete, Quality = WorkTimeQuality.Reliable }
            };
            return Task.FromResult(Result.Succeed(new WorkTimesheetSnapshot
            {
                StartDate = request.StartDate,
                EndDate = request.EndDate,
                Hosts = [new WorkTimesheetHostSnapshot { Organisation = new OrganisationDisplay { Code = "HOST1", Name = "Host One" }, Status = WorkTimesheetHostStatus.Loaded }],
                Records = [record]
            }));
        }
    }

    /// <summary>Stands in for the host's report bundle web query.</summary>
    private sealed class TestReportQuery : IWorkReportBundleDownloadQuery
    {
        public List<WorkReportBundleRequest> Requests { get; } = [];

        public Task<WorkReportBundleResult> DownloadAsync(WorkReportBundleRequest request, CancellationToken cancellationToken = default)
        {
            Requests.Add(request);
            var manifest = new WorkReportBundleManifest
            {
                StartDate = request.StartDate,
                EndDate = request.EndDate,
                ArtifactKind = request.ArtifactKind,
                Hosts = [new WorkReportHostManifest { Organisation = new OrganisationDisplay { Code = "HOST1", Name = "Host One" }, Status = WorkReportHostStatus.Loaded, RowCount = 3 }]
            };
            // The page passes this name and content type on to downloadStream, as the test
            // asserts.
            return Task.FromResult(WorkReportBundleResult.Success(new WorkReportBundle("work-reports.zip", "application/zip", [1, 2, 3], manifest)));
        }
    }
}
