using Microsoft.Extensions.DependencyInjection;
using Talredex;
using Talredex.Central;
using Talredex.Client;
using Talredex.Client.Login;
using Talredex.Client.Work;
using Talredex.Work;
using Xunit;
using Yummy.Work.Reporting;

namespace Program.Tests;

/// <summary>
/// The Host farms screen's queued scan, validation and import, as HostedSessionsViewModel queues
/// them through the Commander and reads them back through QueuedCommandWebQuery and the host's
/// import candidates.
/// </summary>
public class HostedWorkCommandTests
{
    record Org(string Code, string Name, string ShortCode, string DbType) : IOrganisation;

    [Fact]
    public async Task ScanValidateAndImport_ReachHandled_WithTheirResultsInTheCommandLog()
    {
        await using var standIns = await TalredexStandIns.StartAsync();
        var (client, session) = await standIns.ReadyAsync();
        using var _ = client;
        var commander = client.GetRequiredService<ITalredexCommanderFactory>().Create(session);
        var queries = new QueuedCommandWebQuery(commander.ApiClient);
        var (start, end) = (new DateTime(2026, 1, 5), new DateTime(2026, 1, 11));

        // Session 4001 has Ana mapped and Ben without worker id or home employee; 4003 has a piece row without a rate.
        var scan = new ScanHostedWorkImportCommand(Guid.NewGuid(), "BERRY1", "HILL2", 7, start, end);
        Assert.True((await commander.Queue(scan)).Success);
        Assert.False((await queries.GetStatusAsync(scan.MessageGuid)).Value.IsRunning);
        var scanned = (await queries.GetHostedWorkImportScanResultAsync(scan.MessageGuid)).Value;
        Assert.Equal([(4001, HostedWorkScanReadiness.RepairRecommended), (4003, HostedWorkScanReadiness.Blocked)], scanned.Sessions.Select(s => (s.SourceSessionId ?? 0, s.Readiness)));
        Assert.Equal((2, 1, 1, 1), (scanned.Summary.SourceSessionCount, scanned.Summary.ImportableSessionCount, scanned.Summary.DistinctMappedEmployeeCount, scanned.Summary.MissingRateCount));
        Assert.Equal(["HOST_WORKER_ID_MISSING", "HOME_EMPLOYEE_MISSING"], scanned.Employees.Single(e => e.WorkerId is null).ActionPoints.Select(p => p.Code));
        // Without strict matching the missing rate only warns.
        var lenient = scan with { MessageGuid = Guid.NewGuid(), SourceSessionId = 4003, StrictPerfectImport = false };
        await commander.Queue(lenient);
        Assert.Equal(HostedWorkScanReadiness.ReadyForBestEffortImport, (await queries.GetHostedWorkImportScanResultAsync(lenient.MessageGuid)).Value.Readiness);

        var validate = new ValidateHostedWorkCommand(Guid.NewGuid(), "BERRY1", "HILL2", 7, start, end);
        await commander.Queue(validate);
        var validation = (await queries.GetPayloadAsync<HostedWorkValidationResult>(validate.MessageGuid, nameof(HostedWorkValidationResult))).Value;
        Assert.Equal([(HostedWorkValidationIssueKind.MissingHostWorkerId, 32), (HostedWorkValidationIssueKind.MissingHomeEmployee, 32)], validation.PreImportIssues.Select(i => (i.Kind, i.HostEmployeeId ?? 0)));

        // Last week's session imports and reads back imported; importing it again finds nothing to import.
        var week = Yummy.Types.YummyWeek.FromDate(DateTime.Today.AddDays(-7));
        var import = new ImportWorkFromHostCommand(Guid.NewGuid(), "BERRY1", "HILL2", 7, week.StartDate, week.EndDate);
        await commander.Queue(import);
        Assert.False((await queries.GetStatusAsync(import.MessageGuid)).Value.Failed);
        var candidate = Assert.Single((await new HostedWorkWebQuery(commander.ApiClient, new Org("HILL2", "Hill Farm", "HF", "FarmDb")).GetImportCandidatesAsync("BERRY1", week.StartDate, week.EndDate, [7])).Value);
        Assert.Equal((4002, HostedWorkImportStatus.Imported, 1), (candidate.SessionId ?? 0, candidate.Status, candidate.ImportedSessionCount));
        var again = import with { MessageGuid = Guid.NewGuid() };
        await commander.Queue(again);
        Assert.True((await queries.GetStatusAsync(again.MessageGuid)).Value.Failed);

        // The week's imported work deleted, its session is no longer imported.
        await commander.Queue(new DeleteImportedWorkCommand(Guid.NewGuid(), "BERRY1", "HILL2", 7, week.StartDate, week.EndDate));
        Assert.Equal(HostedWorkImportStatus.NotImported, Assert.Single((await new HostedWorkWebQuery(commander.ApiClient, new Org("HILL2", "Hill Farm", "HF", "FarmDb")).GetImportCandidatesAsync("BERRY1", week.StartDate, week.EndDate, [7])).Value).Status);
    }
}
