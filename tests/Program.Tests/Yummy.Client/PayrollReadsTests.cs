/*
 * Integration tests for the payroll client queries and commands, each run against its own farm API
 * session that is started and then disposed with await using. The read tests call the pay run,
 * payslip, super, PAYG and reporting web queries and compare their results with fixed tuples of
 * the seeded data. The write tests send commands through a Mediator whose consumers
 * CentralMessageConfig registers with a CommandWebClient, or through the session's farm stream.
 * They then confirm each outcome by reading back through the same queries, or by looking up the
 * command's id with CommandWebQuery.
 */
using Microsoft.Extensions.DependencyInjection;
using Talredex.Client;
using Talredex.Client.Login;
using Talredex.Workplace;
using Xunit;
using Yummy.Client.Central;
using Yummy.Client.Payroll;
using Yummy.Payroll;
using Yummy.Payroll.Reporting;
using Yummy.Types;

namespace Program.Tests;

/// <summary>
/// The Payroll screens' reads through the 001 queries FarmAppService composes, each filtered by its
/// request, and the pay run's Generate read back through the command status and the pay runs.
/// </summary>
public class PayrollReadsTests
{
    /// <summary>
    /// The seeded pay runs and STP history that the read test expects fall in this week, which
    /// holds 5 January 2026, and in the week after it.
    /// </summary>
    static readonly YummyWeek FirstWeek = YummyWeek.FromDate(new DateTime(2026, 1, 5));

    [Fact]
    public async Task PayRunsPendingPaysAndStpAreThoseOfTheWeeksAndPeriodAskedFor()
    {
        await using var api = await FarmApiSession.StartAsync();
        var payruns = new PayrunWebQuery(api.Client);

        // The range covers three weeks, but only two summaries come back, so the third week has no
        // pay run.
        var runs = (await payruns.GetPayrunSummariesAsync(FirstWeek, FirstWeek.GetNextWeek().GetNextWeek())).ToArray();
        Assert.Equal(new[] { (FirstWeek, 3, 2704.00m), (FirstWeek.GetNextWeek(), 1, 976.00m) }, runs.Select(r => (r.PayrollWeek, r.PayslipCount, r.GrossWage)));
        // The week is set relative to today, so the seeded pending pays must also be relative to
        // today. Each tuple pairs an employee id with the number of locations at which that
        // employee has pay pending.
        var pending = await payruns.GetEmployeesPayPendingLocationAsync(YummyWeek.FromDate(DateTime.Today.AddDays(-7)));
        Assert.Equal(new[] { (31, 1), (33, 2), (34, 1) }, pending.Select(p => (p.EmployeeId, p.LocationIds.Length)));
        // A summary exists for the second week, yet that week is still not reported as done.
        Assert.Equal((true, false), (await payruns.IsPayrunDoneAsync(FirstWeek), await payruns.IsPayrunDoneAsync(FirstWeek.GetNextWeek())));

        Assert.Equal(new[] { 7, 8 }, (await payruns.GetStpHistoryAsync(FirstWeek)).Select(s => s.ContractorId));
        Assert.True(Assert.Single(await payruns.GetStpFinalsAsync(2026)).IsEOFYFinal);
        var year = (new DateTime(2026, 1, 1), new DateTime(2026, 12, 31));
        var timeline = (await payruns.GetStpTimelineAsync(year.Item1, year.Item2)).ToArray();
        // Ad hoc updates are filtered out before the comparison, so the five statuses must come
        // back in this order among the regular submissions alone.
        Assert.Equal(new[] { "Rejected", "Not sent", "Accepted", "Sent", "Not sent" }, timeline.Where(r => !r.IsAdHocUpdate).Select(r => r.Status));
        Assert.Contains(timeline, r => r.IsAdHocUpdate);
        // This is the seeded accepted submission. The STP write test uses the same guid as the one
        // whose payload cannot be regenerated.
        var accepted = new Guid("5a7d0000-0000-4000-8000-000000000501");
        Assert.Equal(accepted, Assert.Single(await payruns.GetStpReportingCaseAsync(accepted)).Guid);
        Assert.Equal(new[] { "Sent", "Response" }, (await payruns.GetStpTransmissionEvidenceAsync(accepted)).Select(e => e.EvidenceType));
        // The first argument is a financial year and the second is a contractor id. Only
        // contractor 7 in 2026 has a submission.
        Assert.Equal((true, false), ((await payruns.HasSubmittedThisFY(2026, 7)).Result, (await payruns.HasSubmittedThisFY(2027, 8)).Result));
    }

    [Fact]
    public async Task PayslipsSuperAndPaygAreThePeriodsWithTheirYearToDates()
    {
        await using var api = await FarmApiSession.StartAsync();
        var payslips = new PayslipWebQuery(api.Client);
        var (start, end) = (new DateTime(2026, 1, 1), new DateTime(2026, 1, 31));

        Assert.Contains((await payslips.GetPayslipItemTypes()).Result, t => t.IsCustom);
        var january = (await payslips.GetPayslipYtds(start, end)).Result;
        Assert.Equal(new[] { 1001, 1002, 1003, 1004 }, january.Select(p => p.PayslipId));
        // The fourth January payslip's super YTD is 12% of its gross YTD: 2405 × 0.12 = 288.60.
        Assert.Equal((976m, 2405m, 288.60m), (january[3].GrossPayAmount, january[3].GrossYtd, january[3].SuperPayableYtd));
        // This uses the year-long range with the extra argument 34. Single fails unless payslip
        // 1006 appears exactly once, and its last negative item must be -80.
        Assert.Equal(-80m, Assert.Single((await payslips.GetPayslipYtds(start, new DateTime(2026, 12, 31), 34)).Result, p => p.PayslipId == 1006).PayslipItems.Last(i => i.Amount < 0).Amount);
        // Contractor 8 has a single January payslip, and it belongs to employee 33.
        Assert.Equal(33, Assert.Single((await payslips.GetPayslipYtdsForContractor(start, end, 8)).Result).EmployeeId);

        var super = new SuperWebQuery(api.Client);
        // The 288.60 for employee 31 equals the super YTD of the fourth January payslip read
        // above. Each row carries its fund's USI.
        Assert.Equal(new[] { (31, 288.60m, "STA0100AU"), (34, 43.20m, "HOS0100AU") }, (await super.GetContractorSuperAsync(start, end, 7)).Result.Select(r => (r.EmployeeId, r.SuperAmount, r.FundIdentifier)));
        Assert.Equal("HOS0100AU", (await super.GetDefaultSuperFund(8)).USI);

        var payg = new PaygWebQuery(api.Client);
        Assert.Equal(new[] { 31, 32 }, (await payg.GetForContractorAsync(new YummyYear(2026), 7)).Select(p => p.EmployeeId));
        // The count is for the whole financial year without a contractor filter, and it still
        // comes to two.
        Assert.Equal(2, await payg.CountForFYAsync(new YummyYear(2026)));
        // The range is the July-to-June financial year that holds January 2026. Tax YTD comes back
        // as a negative amount.
        var ytds = (await payg.GetYtdForContractorAsync(new DateTime(2025, 7, 1), new DateTime(2026, 6, 30), 7)).Result;
        Assert.Equal(new[] { (31, 2405m, -354m), (34, 360m, -36m) }, ytds.Select(y => (y.EmployeeId, y.GrossYtd, y.TaxYtd)));

        var aggregate = (await new PayrollReportingWebQuery(api.Client).GetPeriodAggregateAsync(new PayrollReportingPeriod(start, end), 8)).Result;
        // Employers is a list, so Single checks that contractor 8 is the only employer in the
        // aggregate before its figures are read.
        Assert.Equal((8, 1, 915m, 120m), (Assert.Single(aggregate.Employers).EmployerId, aggregate.Employers[0].PayslipCount, aggregate.Employers[0].GrossWages, aggregate.Employers[0].W2Paygw));
    }

    [Fact]
    public async Task GeneratingAPayRunMakesTheWeeksPayslipsAndReachesHandled()
    {
        await using var api = await FarmApiSession.StartAsync();
        // This is a stream for farm BERRY1. The consumers registered on the next line forward its
        // commands to the server through the command web client.
        var stream = new Mediator("BERRY1", "grower@farm.test", "office", api.Logger);
        CentralMessageConfig.RegisterConsumers(stream, new CommandWebClient(api.Client));
        var (payruns, commands) = (new PayrunWebQuery(api.Client), new CommandWebQuery(api.Client));
        // This is the same week a week back that the read test finds pay pending for, so employees
        // 31, 33 and 34 are expected here.
        var week = YummyWeek.FromDate(DateTime.Today.AddDays(-7));
        var pending = await payruns.GetEmployeesPayPendingLocationAsync(week);

        // Each pending pay becomes an expectation of employee and contractor. The payment date is
        // set three days after the week ends and is checked against the generated run below.
        var generate = new ProcessPayrollCommand(Guid.NewGuid(), week.Date, week.EndDate.AddDays(3), pending.Select(p => new PayrollEmployeeContractorExpectation(p.EmployeeId, p.ContractorId)).ToArray());
        // Success here only shows the send went through; the outcome of the run is read from the
        // command status.
        Assert.True((await stream.SendAsync(generate)).Success);

        var status = await commands.GetCommandStatusAsync(generate.Id);
        // Item1 is the command's success, completed says whether it finished, and Log is shown as
        // the assertion message if either is false.
        Assert.True(status!.Value.Item1 && status.Value.completed, status.Value.Log);
        Assert.Empty(await payruns.GetEmployeesPayPendingLocationAsync(week));
        var run = Assert.Single(await payruns.GetPayrunSummariesAsync(week, week));
        // The run's gross must equal the sum of the approximate wages shown as pending. The !
        // assumes every pending pay carries an estimate.
        Assert.Equal((3, week.EndDate.AddDays(3), pending.Sum(p => p.ApproxWage!.Value)), (run.PayslipCount, run.PaymentDate, run.GrossWage));
        Assert.True(await payruns.IsPayrunDoneAsync(week));

        // Nothing is left to pay, so generating again fails and says so.
        var again = new ProcessSomePayslipsCommand(Guid.NewGuid(), week.Date, [31], null);
        // The send result is ignored here, because the failure is expected to show up in the
        // command status instead.
        await stream.SendAsync(again);
        var failed = await commands.GetCommandStatusAsync(again.Id);
        // The command completed but did not succeed, which separates a rejected run from one that
        // never ran.
        Assert.Equal((false, true), (failed!.Value.Item1, failed.Value.completed));
        Assert.Contains("No pays are pending", failed.Value.Log);
    }

    [Fact]
    public async Task StpSubmissionsTheirSendingAndTheDefaultFundChangeAsPostedAndReadBack()
    {
        await using var api = await FarmApiSession.StartAsync();
        // The session's farm stream comes paired with an event syncer. Events sent on this stream
        // only reach the server when the syncer runs.
        var (stream, events) = await api.FarmStreamAsync();
        var payruns = new PayrunWebQuery(api.Client);
        var week = YummyWeek.FromDate(new DateTime(2026, 11, 30));

        // The draft has no id yet and starts in the Initialised status. It is addressed by its
        // Guid from here on, including by the events below.
        var draft = new StpHistory(null, Guid.NewGuid(), week.StartDate, week.EndDate, "53004085616", "Berry Farm Pty Ltd", "001", 7, "bms", DateTime.Now, week.EndDate.AddDays(3),
            "BERRY1-7-2027-23", "grower@farm.test", "office", null, null, StpHistory.SubmitStatus_Initialised, null, null, null, "Berry Farm", false, false, false);
        Assert.True((await stream.SendAsync(new CreateStpCommand(Guid.NewGuid(), draft))).Success);
        // Regenerating needs the draft that was created on the line above, and it replaces the
        // draft's payload with "{}".
        Assert.True((await stream.SendAsync(new RegenerateStpCommand(Guid.NewGuid(), draft.Guid, "{}"))).Success);
        var kept = Assert.Single(await payruns.GetStpHistoryAsync(week));
        Assert.Equal((draft.Guid, StpHistory.SubmitStatus_Regenerated, "{}"), (kept.Guid, kept.Status, kept.Payload));
        // An accepted submission's payload cannot change.
        var refused = new RegenerateStpCommand(Guid.NewGuid(), new Guid("5a7d0000-0000-4000-8000-000000000501"), "{}");
        // The refusal is read from the status log rather than from the send result.
        await stream.SendAsync(refused);
        Assert.Contains("immutable", (await new CommandWebQuery(api.Client).GetCommandStatusAsync(refused.Id))!.Value.Log);
        // Its sending and the ATO's answer come back as events over the Service Bus.
        await stream.SendAsync(new StpSentEvent(Guid.NewGuid(), draft.Guid, week.StartDate, "Berry Farm", DateTimeOffset.Now, "Gail Grower", "Lodged; receipt 90200"));
        await stream.SendAsync(new StpResponseReceivedEvent(Guid.NewGuid(), draft.Guid, week.StartDate, "Berry Farm", StpHistory.SubmitStatus_Accepted, DateTimeOffset.Now, "Accepted by the ATO"));
        // Both events are only pushed when the syncer runs. Until then the submission's status and
        // evidence would still read as before.
        Assert.True((await events.SyncAllNow()).Success);
        Assert.Equal(StpHistory.SubmitStatus_Accepted, Assert.Single(await payruns.GetStpHistoryAsync(week)).Status);
        Assert.Equal([("Sent", "Sent"), ("Response", "Accepted")], (await payruns.GetStpTransmissionEvidenceAsync(draft.Guid)).Select(e => (e.EvidenceType, e.Status)));

        // This is a separate client and session, disposed by the using declaration. Its commander
        // posts directly, not through the mediator.
        var (client, session) = await api.StandIns.ReadyAsync();
        using var _ = client;
        var commander = client.GetRequiredService<ITalredexCommanderFactory>().Create(session);
        Assert.True((await commander.Post(new SetContractorDefaultSuperFundCommand(Guid.NewGuid(), 8, "STA0100AU"))).Success);
        // The default fund is read twice, once for its name and once for its USI.
        Assert.Equal(("AustralianSuper", "STA0100AU"), ((await new SuperWebQuery(api.Client).GetDefaultSuperFund(8)).SuperFundName, (await new SuperWebQuery(api.Client).GetDefaultSuperFund(8)).USI));
        // A USI that is not recognised makes the post fail rather than change the default fund.
        Assert.False((await commander.Post(new SetContractorDefaultSuperFundCommand(Guid.NewGuid(), 8, "NOPE0000AU"))).Success);
    }

    [Fact]
    public async Task PayslipEditsAndFinalisingReadBackAfterAReload()
    {
        await using var api = await FarmApiSession.StartAsync();
        var stream = new Mediator("BERRY1", "grower@farm.test", "office", api.Logger);
        CentralMessageConfig.RegisterConsumers(stream, new CommandWebClient(api.Client));
        var payslips = new PayslipWebQuery(api.Client);
        // Reads January's payslips and picks out the one with the given id. Single fails if that
        // payslip is missing or appears more than once.
        async Task<PayslipYtd> Reload(int id) => Assert.Single((await payslips.GetPayslipYtds(new DateTime(2026, 1, 1), new DateTime(2026, 1, 31))).Result, p => p.PayslipId == id);

        // The payslip is reopened first, before its changes are saved and it is finalised again.
        Assert.True((await stream.SendAsync(new UnfinalisePayslipCommand(Guid.NewGuid(), 1003))).Success);
        var open = await Reload(1003);
        Assert.False(open.Finalised);
        // The edit copies the reloaded payslip with Finalised false and new notes. It keeps the
        // existing items and adds a 50 hourly-wage item with id 0.
        var edited = new Payslip(open.PayslipId, open.CreatedAt, open.EmployeeId, open.ContractorId, open.RecruiterId, false, open.PayPeriodStart, open.PayPeriodEnd, open.PaymentDate,
            "Bonus added", open.SuperFund, open.SuperMemberNumber, null, null, null, null,
            [.. open.PayslipItems, new PayslipItem(0, open.PayslipId, (int)PayslipItemTypes.HourlyWage, null, "Bonus", null, null, 50m, null, null, null, null)]);
        Assert.True((await stream.SendAsync(new SavePayslipChangesCommand(Guid.NewGuid(), edited))).Success);
        Assert.True((await stream.SendAsync(new FinalisePayslipCommand(Guid.NewGuid(), 1003))).Success);
        var saved = await Reload(1003);
        // The new 50 item raises the gross by exactly 50, and the payslip reads back as finalised
        // again.
        Assert.Equal(("Bonus added", true, open.GrossPayAmount + 50m), (saved.Notes, saved.Finalised, saved.GrossPayAmount));
    }
}
