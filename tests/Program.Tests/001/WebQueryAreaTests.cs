using Xunit;
using Yummy.Client.Employees;
using Yummy.Client.Finance;
using Yummy.Client.Packing.PunnetIssue;
using Yummy.Payroll;
using Yummy.Client.Payroll;
using Yummy.Client.Picking;
using Yummy.Client.Weather;
using Yummy.Client.Central;
using Yummy.Client.Performance;
using Yummy.Performance;
using Yummy.Types;
using Yummy.Client.Work;
using Yummy.Work.Reporting;

namespace Program.Tests;

/// <summary>
/// One web query of each area not covered elsewhere (employees, picking, payroll, finance, packing,
/// weather), as
/// FarmAppService calls them, against the farm API stand-in.
/// </summary>
public class WebQueryAreaTests
{
    [Fact]
    public async Task EmployeePickingPayrollFinancePackingAndWeatherQueriesReadTheServer()
    {
        await using var api = await FarmApiSession.StartAsync();

        var employees = await new EmployeeWebQuery(api.Client).GetAllAsync();
        var picking = (await new DailyPickingWebQuery(api.Client).GetDateRangeAsync(new DateTime(2026, 1, 1), new DateTime(2026, 1, 31), false)).ToArray();
        var paygCount = await new PaygWebQuery(api.Client).CountForFYAsync(new YummyYear(2026));
        var pickingPay = await new FinancialWebQuery(api.Client, false).GetDailyPickingPayAsync(new YummySeason(new YummyYear(2025), 7));
        var punnets = new PunnetIssueWebQuery(api.Client);
        var runState = await punnets.GetPayRunStateAsync(YummyWeek.FromDate(new DateTime(2026, 1, 5)));
        var unknownRun = await punnets.GetPayRunStateAsync(YummyWeek.FromDate(new DateTime(2026, 3, 2)));
        var weather = await new WeatherWebQuery(api.Client).GetMonthAsync(2026, 1);

        Assert.Equal(new[] { "Ana", "Ben", "Cal", "Dee" }, employees.Select(a => a.FirstName));
        var day = Assert.Single(picking);
        Assert.Equal(("North block", "B", 420.5m), (day.LocationName, day.DivisionCode, Assert.Single(day.UnitStats).KgsPicked));
        Assert.Equal(2, paygCount);
        var paid = Assert.Single(pickingPay);
        Assert.Equal((841.0m, true), (paid.Cost, paid.Approved));
        Assert.Equal((PayRunState.Finalised, PayRunState.Unknown), (runState, unknownRun));
        Assert.Equal(18.5, Assert.Single(weather).OutdoorTemperature);
    }

    [Fact]
    public async Task WageCostPerformanceReleaseAndRefreshedStatsQueriesReadTheServer()
    {
        await using var api = await FarmApiSession.StartAsync();
        var (start, end) = (new DateTime(2026, 1, 1), new DateTime(2026, 1, 10));

        var liveWages = new LiveWageCostWebQuery(api.Client);
        Assert.Equal(1250m, Assert.Single(Assert.Single(await liveWages.GetPayPeriodsAsync(start, end)).Costs).Cost);
        Assert.Equal(new DateTime(2026, 1, 5), Assert.Single(await liveWages.GetDailyAsync(start, end)).FirstDay);

        // A session's workers (their events left out when asked) and rates, named by its vars.
        var hourly = new HourlySessionWebQuery(api.Client);
        var session = Assert.Single((await hourly.GetSessionsAsync(new DateTime(2026, 1, 5))).Result!);
        var worker = (PerfWorker)Assert.Single((await hourly.GetSessionDataAsync(session.GetVars(), trimEvents: true)).Result!);
        Assert.Equal(("Ana Lopez", 0), (worker.EmployeeName, worker.Events.Count()));
        Assert.Equal(30.5m, Assert.Single((await hourly.GetRatesAsync(session.GetVars())).Result!).Rate);
        Assert.Equal("BERRY1", Assert.Single((await new LightSessionWebQuery(api.Client).GetSessionsAsync(start, end)).Result).OrgCode);

        // The newest release for every organisation, or one meant for the caller's.
        var releases = new AppReleaseManifestWebQuery(api.Client, "agrapi");
        Assert.Equal("9.1.0", (await releases.GetLatestEligibleAsync("FMS", null, "9.0.0", "BERRY1")).Value.Version);
        Assert.Equal("9.2.0", (await releases.GetLatestEligibleAsync("FMS", null, "9.0.0", "HILL2")).Value.Version);
        Assert.False((await releases.GetLatestEligibleAsync("FMS", null, "9.1.0", "BERRY1")).Success);

        Assert.Single(await new DailyPickingWebQuery(api.Client).GetDateRangeAsync(start, end, refresh: true));
    }

    [Fact]
    public async Task LabourReportDownloadSendsTheSignedInUsersTokenAndGetsThePeriodsRows()
    {
        await using var api = await FarmApiSession.StartAsync();

        var scope = new RecordedWorkReportScope("BERRY1", new DateTime(2026, 1, 1), new DateTime(2026, 1, 10), [7, 8]);
        var result = await new RecordedWorkReportWebQuery(api.Client, "BERRY1")
            .DownloadAsync(new RecordedWorkReportDownloadRequest(scope, RecordedWorkReportArtifactId.ProductionDetailCsv));

        Assert.True(result.Succeeded, result.Error?.Message);
        Assert.Equal(2, result.Download!.Descriptor.RowCount);
    }
}
