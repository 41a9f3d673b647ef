using Microsoft.Extensions.DependencyInjection;
using Talredex.Central;
using Talredex.Client;
using Talredex.Client.Work;
using Talredex.Client.Workplace;
using Talredex.Work.Activity;
using Talredex.Work.Reports;
using Talredex.Work.Timesheets;
using Xunit;

namespace Program.Tests;

public class TalredexWebQueryTests
{
    record Org(string Code, string Name, string ShortCode, string DbType) : IOrganisation;

    [Fact]
    public async Task WorkerQuery_FindsTheIdentityAndEmployers()
    {
        await using var standIns = await TalredexStandIns.StartAsync();
        var (client, _) = await standIns.ReadyAsync();
        using var _c = client;
        var worker = new WorkerWebQuery(client.GetRequiredService<ApiClient>());

        var identity = await worker.GetIdentityAsync("ana@workers.test", "", "");
        Assert.Equal(501, identity.Value.WorkerId);
        Assert.Equal("Berry Farm Pty Ltd", Assert.Single((await worker.GetEmployers([7])).Value).Name);
    }

    [Fact]
    public async Task WorkplaceQuery_ReadsAnEmployeeOfTheOrganisation()
    {
        await using var standIns = await TalredexStandIns.StartAsync();
        var (client, _) = await standIns.ReadyAsync();
        using var _c = client;
        var employees = new WorkplaceWebQueryFactory(client.GetRequiredService<ApiClient>())
            .CreateEmployeeQuery(new Org("BERRY1", "Berry Farm", "BF", "FarmDb"));

        var employee = await employees.GetEmployee(31);
        Assert.Equal("Lopez", employee.Value.LastName);
    }

    [Fact]
    public async Task ActivityAndTimesheetQueries_PostTheRequestAndReadTheSnapshot()
    {
        await using var standIns = await TalredexStandIns.StartAsync();
        var (client, _) = await standIns.ReadyAsync();
        using var _c = client;
        var api = client.GetRequiredService<ApiClient>();
        var start = new DateOnly(2026, 1, 5);
        var end = new DateOnly(2026, 1, 11);

        var activity = await new WorkActivityWebQuery(api).GetActivityAsync(new WorkActivityRequest { StartDate = start, EndDate = end, HomeOrgCode = "BERRY1", OrganisationCodes = ["HILL2"] });
        Assert.Equal(end, activity.Value.EndDate);
        Assert.Equal(["Berry Farm", "Hill Farm"], activity.Value.Organisations.Select(o => o.Name));

        var timesheets = await new WorkTimesheetWebQuery(api).GetTimesheetsAsync(new WorkTimesheetRequest { StartDate = start, EndDate = end, HomeOrgCode = "HILL2" });
        Assert.Equal("HILL2", Assert.Single(timesheets.Value.Hosts).Organisation.Code);
    }

    [Fact]
    public async Task ReportBundle_DownloadsAndChecksTheZipAgainstItsManifest()
    {
        await using var standIns = await TalredexStandIns.StartAsync();
        var (client, _) = await standIns.ReadyAsync();
        using var _c = client;
        var bundles = new WorkReportBundleWebQuery(client.GetRequiredService<ApiClient>());

        var result = await bundles.DownloadAsync(new WorkReportBundleRequest
        {
            HomeOrgCode = "BERRY1",
            OrganisationCodes = ["BERRY1", "HILL2"],
            StartDate = new DateOnly(2026, 1, 5),
            EndDate = new DateOnly(2026, 1, 6),
            ArtifactKind = WorkReportArtifactKind.ProductionDetailCsv
        });

        Assert.True(result.Succeeded, result.Failure?.Message);
        Assert.Equal("work-report-2026-01-05.zip", result.Bundle!.FileName);
        Assert.Equal(["BERRY1.csv", "HILL2.csv"], result.Bundle.Manifest.Hosts.Select(h => h.FileName));
        Assert.Equal(2, result.Bundle.Manifest.Hosts[0].RowCount);
    }
}
