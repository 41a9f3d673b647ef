/*
 * Calls the web queries directly on a FarmApiSession's client and checks the values the session's
 * seeded server returns. Each test starts and disposes its own session, so one test's reads never
 * see another's data. Some queries take a session's vars from an earlier sessions read, and
 * switching the client's base address moves every later query on it to another organisation's
 * rows.
 */
using Xunit;
using Yummy.Client.Finance;
using Yummy.Client.Packing.PunnetIssue;
using Yummy.Payroll;
using Yummy.Client.Payroll;
using Yummy.Client.Picking;
using Yummy.Client.Central;
using Yummy.Client.Performance;
using Yummy.Performance;
using Yummy.Types;
using Yummy.Client.Work;
using Yummy.Work.Reporting;
using Yummy.Client.Lists;
using Yummy.Client.Packing;
using Yummy.Employees;
using ZensaRix.Work.LabourReports;

namespace Program.Tests;

/// <summary>
/// Web queries of the wage cost, performance, release and picking stats areas, as FarmAppService
/// calls them, against the farm API stand-in.
/// </summary>
public class WebQueryAreaTests
{
    [Fact]
    public async Task WageCostPerformanceReleaseAndRefreshedStatsQueriesReadTheServer()
    {
        await using var api = await FarmApiSession.StartAsync();
        // The same range feeds both wage cost reads below.
        var (start, end) = (new DateTime(2026, 1, 1), new DateTime(2026, 1, 10));

        var liveWages = new LiveWageCostWebQuery(api.Client);
        // One pay period with one cost line of 1250.
        Assert.Equal(1250m, Assert.Single(Assert.Single(await liveWages.GetPayPeriodsAsync(start, end)).Costs).Cost);
        Assert.Equal(new DateTime(2026, 1, 5), Assert.Single(await liveWages.GetDailyAsync(start, end)).FirstDay);

        // A session's workers (their events left out when asked) and rates, named by its vars.
        var hourly = new HourlySessionWebQuery(api.Client);
        // A day's sessions; GetVars on the session names it for the data and rates reads that
        // follow.
        var session = Assert.Single((await hourly.GetSessionsAsync(new DateTime(2026, 1, 5))).Result!);
        // trimEvents leaves the worker's events out, hence the event count of zero.
        var worker = (PerfWorker)Assert.Single((await hourly.GetSessionDataAsync(session.GetVars(), trimEvents: true)).Result!);
        Assert.Equal(("Ana Lopez", 0), (worker.EmployeeName, worker.Events.Count()));
        Assert.Equal(30.5m, Assert.Single((await hourly.GetRatesAsync(session.GetVars())).Result!).Rate);
        // Light sessions over the range come back only for this client's organisation code.
        Assert.Equal(["BERRY1"], (await new LightSessionWebQuery(api.Client).GetSessionsAsync(start, end)).Result.Select(s => s.OrgCode).Distinct());

        // The newest release for every organisation, or one meant for the caller's.
        var releases = new AppReleaseManifestWebQuery(api.Client, "agrapi");
        // A caller on 9.0.0 in the first organisation gets 9.1.0, the newest release open to every
        // organisation.
        Assert.Equal("9.1.0", (await releases.GetLatestEligibleAsync("FMS", null, "9.0.0", "BERRY1")).Value.Version);
        // The other organisation also sees 9.2.0, a release meant for it alone.
        Assert.Equal("9.2.0", (await releases.GetLatestEligibleAsync("FMS", null, "9.0.0", "HILL2")).Value.Version);
        // Already on 9.1.0, the first organisation has nothing newer, so the result is not a
        // success.
        Assert.False((await releases.GetLatestEligibleAsync("FMS", null, "9.1.0", "BERRY1")).Success);

        // The Activity page's week of daily picking stats.
        var week = YummyWeek.FromDate(DateTime.Today);
        // refresh: true asks for freshly computed stats, and today's row must be in the current
        // week.
        Assert.Contains(await new DailyPickingWebQuery(api.Client).GetDateRangeAsync(week.StartDate, week.EndDate, refresh: true), d => d.WorkDate == DateTime.Today);
    }

    [Fact]
    public async Task HillFarmsSessionsRatesLocationsPalletsAndSyncRowsAreItsOwn()
    {
        await using var api = await FarmApiSession.StartAsync();
        // Rebasing the client on the other organisation's connections makes every query below read
        // that organisation's rows.
        await api.Client.UpdateBaseAddress(await new ConnectionsWebQuery(api.Client).GetConnectionsAsync("HILL2"));
        var (yesterday, monthAgo) = (DateTime.Today.AddDays(-1), DateTimeOffset.Now.AddDays(-30));

        var picks = new PickSessionWebQuery(api.Client);
        var session = Assert.Single((await picks.GetSessionsAsync(yesterday)).Result!);
        // The rates read uses the vars of the single session returned for yesterday.
        Assert.Equal(1.2m, Assert.Single((await picks.GetRatesAsync(session.GetVars())).Result!).Rate);
        Assert.Equal(["HILL2"], (await new LightSessionWebQuery(api.Client).GetSessionsAsync(monthAgo.Date, DateTime.Today)).Result.Select(s => s.OrgCode).Distinct());
        Assert.Equal([5], (await new LocationWebQuery(api.Client).GetAllAsync()).Select(l => l.Id));
        // A pallet with no central number maps to 0, so a missing one would fail the match against
        // 80000.
        Assert.Equal([80000], (await new PalletWebQuery(api.Client).PullSinceAsync(monthAgo)).Result.Select(p => p.CentralNumber ?? 0));
        // Keys are sorted because the snapshot's order is not part of what is checked.
        Assert.Equal([231, 232], (await new EmployeeSummarySyncBatchWebQuery(api.Client).PullSnapshotAsync(false, DateTimeOffset.Now)).Result.Changes.Select(c => c.Key).Order());
        // Pulling after sequence 0 returns every timesheet, here only 401.
        Assert.Equal([401], (await new TimesheetWebQuery(api.Client).PullAfterAsync(0)).Result.Select(t => t.SequenceId));
        // This organisation has no tray packing rows in the last month.
        Assert.Empty((await new TrayPackingWebQuery(api.Client).PullSinceAsync(monthAgo)).Result);
    }

    [Fact]
    public async Task LabourReportDownloadSendsTheSignedInUsersTokenAndGetsThePeriodsRows()
    {
        await using var api = await FarmApiSession.StartAsync();

        // Scope is the organisation code, a date range and the ids 7 and 8.
        var scope = new RecordedWorkReportScope("BERRY1", new DateTime(2026, 1, 1), new DateTime(2026, 1, 10), [7, 8]);
        var result = await new RecordedWorkReportWebQuery(api.Client, "BERRY1")
            .DownloadAsync(new RecordedWorkReportDownloadRequest(scope, RecordedWorkReportArtifactId.ProductionDetailCsv));

        Assert.True(result.Succeeded, result.Error?.Message);
        // The production detail CSV for that scope has two rows.
        Assert.Equal(2, result.Download!.Descriptor.RowCount);

        // Each of the Labour reports screen's reports, over the week it opens on, reads as its rows.
        var week = new RecordedWorkReportScope("BERRY1", DateTime.Today.AddDays(-6), DateTime.Today, [7, 8]);
        // Each report is downloaded over the last seven days and must both succeed and parse.
        foreach (var artifact in new[] { RecordedWorkReportArtifactId.LabourHireInvoiceBreakdown, RecordedWorkReportArtifactId.HostLabourCosts, RecordedWorkReportArtifactId.HostLabourReconciliation, RecordedWorkReportArtifactId.HostLabourReconciliationDetail })
        {
            var report = await new RecordedWorkReportWebQuery(api.Client, "BERRY1").DownloadAsync(new RecordedWorkReportDownloadRequest(week, artifact));
            Assert.True(report.Succeeded, artifact + ": " + report.Error?.Message);
            // The download's content stream is read as CSV text.
            using var csv = new StreamReader(report.Download!.Content);
            // The reconciliation detail parses into its own row type; the other reports share
            // LabourReportRow, and each must yield at least one row.
            Assert.NotEmpty(artifact == RecordedWorkReportArtifactId.HostLabourReconciliationDetail
                ? LabourReportCsv.Read<LabourComparisonDetailRow>(csv).Select(r => r.Worker) : LabourReportCsv.Read<LabourReportRow>(csv).Select(r => r.Worker + r.ContractorName));
        }
    }
}
