/*
 * Runs the client's web queries against the in-process sign-in and farm API hosts after a
 * signed-in session is reached, checking that each query reaches the API and reads its answer.
 * Each test starts its own hosts, signs in through ReadyAsync and takes the ApiClient from that
 * provider. From it the test builds the worker, workplace, hosted-work, activity, timesheet and
 * report bundle queries. BERRY1 serves as the home organisation and HILL2 as a host linked to it.
 */
using Microsoft.Extensions.DependencyInjection;
using Talredex.Central;
using Talredex.Client;
using Talredex.Client.Work;
using Talredex.Client.Workplace;
using Talredex.Work.Activity;
using Talredex.Work.Reports;
using Talredex.Work.Timesheets;
using Talredex.Worker;
using Talredex.Work;
using Xunit;

namespace Program.Tests;

public class TalredexWebQueryTests
{
    /// <summary>
    /// A minimal organisation value, enough for the queries that take an IOrganisation.
    /// </summary>
    record Org(string Code, string Name, string ShortCode, string DbType) : IOrganisation;

    [Fact]
    public async Task WorkerAndWorkplaceQueries_ReadLinksEmploymentReadinessContractorsAndImportCandidates()
    {
        await using var standIns = await TalredexStandIns.StartAsync();
        var (client, _) = await standIns.ReadyAsync();
        // The provider from ReadyAsync is disposed when the test ends; the hosts are disposed by
        // the await using above.
        using var _c = client;
        var api = client.GetRequiredService<ApiClient>();
        var worker = new WorkerWebQuery(api);

        // Worker 7 is linked to both organisations, in this order.
        Assert.Equal(["BERRY1", "HILL2"], (await worker.GetEmployerOrgsAsync([7])).Value.Select(l => l.OrgCode));
        Assert.Equal("Berry Farm Pty Ltd", Assert.Single((await worker.GetEmployers([7])).Value).Name);
        // The employment lookup for 501 with worker 7 returns two workplaces, with local employee
        // ids 31 and 231.
        Assert.Equal([31, 231], (await worker.FindCurrentEmployment(501, 7)).Value.Workplaces.Select(w => w.LocalEmployeeId));
        // The readiness for the home farm alone, for a host farm, and for a host's contractor.
        Assert.True((await worker.GetReadinessAsync("BERRY1", 31)).Value.SafeToPrintIdCard);
        // Naming a host adds its contractor choices; here there is exactly one, with local id 3.
        Assert.Equal(3, Assert.Single((await worker.GetReadinessAsync("BERRY1", 31, "HILL2")).Value.HostContractorOptions).LocalContractorId);
        // With the host contractor chosen as well, exactly one next action is left: creating the
        // host employment record.
        Assert.Equal(WorkerIntakeNextActionCode.CreateHostEmploymentRecord, Assert.Single((await worker.GetReadinessAsync("BERRY1", 31, "HILL2", 3)).Value.NextActions));

        var contractors = new WorkplaceWebQueryFactory(api).CreateEmployeeQuery(new Org("BERRY1", "Berry Farm", "BF", "FarmDb"));
        // With no id every contractor comes back; passing 7 narrows the list to that one.
        Assert.Equal([7, 8], (await contractors.GetContractors()).Value.Select(c => c.ContractorId));
        Assert.Equal(7, Assert.Single((await contractors.GetContractors(7)).Value).ContractorId);

        var hostedWork = new HostedWorkWebQuery(api, new Org("HILL2", "Hill Farm", "HF", "FarmDb"));
        // Session 4001 is a candidate within the first six days for worker 7, while worker 9 has
        // none across the whole month.
        Assert.Equal(4001, Assert.Single((await hostedWork.GetImportCandidatesAsync("BERRY1", new DateTime(2026, 1, 1), new DateTime(2026, 1, 6), [7])).Value).SessionId);
        Assert.Empty((await hostedWork.GetImportCandidatesAsync("BERRY1", new DateTime(2026, 1, 1), new DateTime(2026, 1, 31), [9])).Value);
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

        // With no organisations named, as the Work pages ask, the hosts linked to the farm's employers come too.
        var activity = await new WorkActivityWebQuery(api).GetActivityAsync(new WorkActivityRequest { StartDate = start, EndDate = end, HomeOrgCode = "BERRY1" });
        Assert.Equal(end, activity.Value.EndDate);
        // The home farm has no sessions in the week and the host has one, listed in that order.
        Assert.Equal([("Berry Farm", 0), ("Hill Farm", 1)], activity.Value.Hosts.Select(h => (h.Organisation.Name, h.Sessions.Length)));

        // The cached read asks for one organisation but still lists the home farm first.
        Assert.Equal(["Berry Farm", "Hill Farm"], (await new WorkActivityWebQuery(api).GetCachedActivityAsync(new WorkActivityRequest { StartDate = start, EndDate = end, HomeOrgCode = "BERRY1", OrganisationCodes = ["HILL2"] })).Value.Organisations.Select(o => o.Name));
        // A session is keyed by its organisation code and session id, and its two workers come
        // back by name.
        var workers = await new WorkActivityWebQuery(api).GetSessionWorkersAsync(new WorkSessionWorkersRequest { SessionKey = new WorkSessionKey { OrganisationCode = "HILL2", SessionId = 4001 }, HomeOrgCode = "BERRY1" });
        Assert.Equal(["Ana Lopez", "Ben Ito"], workers.Value.Workers.Select(w => w.Name));

        // Each organisation's records of the dates, deleted ones only when asked for.
        var timesheets = await new WorkTimesheetWebQuery(api).GetTimesheetsAsync(new WorkTimesheetRequest { StartDate = start, EndDate = end, HomeOrgCode = "BERRY1" });
        // Each host's summary shows two records, with 13.5 and 13 hours worked.
        Assert.Equal([(2, 13.5m), (2, 13m)], timesheets.Value.Hosts.Select(h => (h.Summary.RecordCount, h.Summary.HoursWorked)));
        var withDeleted = await new WorkTimesheetWebQuery(api).GetTimesheetsAsync(new WorkTimesheetRequest { StartDate = start, EndDate = end, HomeOrgCode = "BERRY1", IncludeDeleted = true });
        // Asking for deleted records brings the one deleted record into the overall summary.
        Assert.Equal(1, withDeleted.Value.Summary.DeletedRecordCount);
    }

    [Fact]
    public async Task ReportBundle_DownloadsAndChecksTheZipAgainstItsManifest()
    {
        await using var standIns = await TalredexStandIns.StartAsync();
        var (client, _) = await standIns.ReadyAsync();
        using var _c = client;
        // This goes through the signed-in client to the farm API host, so the bundle, its file
        // name and its manifest are the server's.
        var bundles = new WorkReportBundleWebQuery(client.GetRequiredService<ApiClient>());

        var result = await bundles.DownloadAsync(new WorkReportBundleRequest
        {
            HomeOrgCode = "BERRY1",
            StartDate = new DateOnly(2026, 1, 5),
            EndDate = new DateOnly(2026, 1, 6),
            ArtifactKind = WorkReportArtifactKind.ProductionDetailCsv
        });

        Assert.True(result.Succeeded, result.Failure?.Message);
        // The expected file name carries the range's start date.
        Assert.Equal("work-report-2026-01-05.zip", result.Bundle!.FileName);
        Assert.Equal(["BERRY1.csv", "HILL2.csv"], result.Bundle.Manifest.Hosts.Select(h => h.FileName));
        // Each host file holds two rows.
        Assert.Equal([2, 2], result.Bundle.Manifest.Hosts.Select(h => h.RowCount));

        // The worker-session artifact of the same days: Hill Farm keeps none, so it has no file.
        var sessions = await bundles.DownloadAsync(new WorkReportBundleRequest
        {
            HomeOrgCode = "BERRY1", OrganisationCodes = ["HILL2"], StartDate = new DateOnly(2026, 1, 6), EndDate = new DateOnly(2026, 1, 6), ArtifactKind = WorkReportArtifactKind.WorkerSessionCsv
        });
        // A host with nothing for this artifact is still listed, with no file name, zero rows and
        // Unsupported status.
        Assert.Equal([("BERRY1.csv", 1, WorkReportHostStatus.Loaded), (null, 0, WorkReportHostStatus.Unsupported)], sessions.Bundle!.Manifest.Hosts.Select(h => (h.FileName, h.RowCount, h.Status)));
    }
}
