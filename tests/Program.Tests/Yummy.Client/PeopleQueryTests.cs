/*
 * Integration tests for the People screens, run against a farm API session started for each test.
 * Reads go through an EmployeeLocalQuery built over the session's database file and web client, or
 * straight through the other web queries. Changes are sent in order through a per-test command
 * stream, and each sent command is asserted to succeed before the next one goes. Edited makes
 * changed copies of records by round-tripping them through JSON. Each test then reloads through
 * the same queries and compares the result with fixed tuples.
 */
using System.Text.Json;
using Xunit;
using Yummy.Client.Central;
using Yummy.Client.Contractors;
using Yummy.Client.DataStore;
using Yummy.Client.Employees;
using Yummy.Client.Performance;
using Yummy.Client.Work;
using Yummy.Contractors;
using Yummy.Employees;
using Yummy.Types;

namespace Program.Tests;

/// <summary>
/// The People screens' reads through 001's employee, report, donga, tag number and BSB queries, as
/// FarmAppService composes them, against the farm API stand-in's seeded people; and their changes,
/// sent on the farm's message stream as MessageConfig registers it, read back as the screens reload.
/// </summary>
public class PeopleQueryTests
{
    /// <summary>
    /// Read once when the class is first used, so every date expectation in these tests is counted
    /// from the same day.
    /// </summary>
    static readonly DateTime Today = DateTime.Today;

    /// <summary>
    /// Composes the local employee query from a data store on the session's database path, an
    /// in-memory store and the web query. The last argument is passed as null.
    /// </summary>
    static EmployeeLocalQuery Employees(FarmApiSession api) =>
        new(new EmployeeDataStore(api.DbPath, api.Logger), new EmployeeMemoryStore(), new EmployeeWebQuery(api.Client), null);

    /// <summary>Sends on the farm stream whose command client posts to the server; the server's answer.</summary>
    static Func<IYummyCommand, Task<ResultMessage>> Stream(FarmApiSession api)
    {
        // Each call builds a new mediator, and the returned delegate keeps it alive. Commands sent
        // through one delegate all use the same registered consumers.
        var stream = new Mediator("BERRY1", "grower@farm.test", "office", api.Logger);
        CentralMessageConfig.RegisterConsumers(stream, new CommandWebClient(api.Client));
        return async command => await stream.SendAsync(command);
    }

    /// <summary>
    /// Sends the commands one at a time, in the order given, and stops at the first one that fails,
    /// using its message as the assertion text.
    /// </summary>
    static async Task Sent(Func<IYummyCommand, Task<ResultMessage>> send, params IYummyCommand[] commands)
    {
        foreach (var command in commands)
        {
            var result = await send(command);
            Assert.True(result.Success, result.Message);
        }
    }

    /// <summary>A copy of the record with some of its fields changed, as an editor hands it back.</summary>
    static T Edited<T>(T record, params (string Name, object? Value)[] changes)
    {
        // The record is serialised with web defaults, so its property names are camelCase. Each
        // change must use those camelCase names, such as "knownAs".
        var json = JsonSerializer.SerializeToNode(record, JsonSerializerOptions.Web)!;
        // Each value is serialised with default options and replaces the named property outright.
        // A name that matches no property ends up as an extra JSON member.
        foreach (var (name, value) in changes) json[name] = JsonSerializer.SerializeToNode(value);
        // An extra member that no property maps to is skipped when deserialising, so a misspelt
        // name leaves the record unchanged instead of failing.
        return json.Deserialize<T>(JsonSerializerOptions.Web)!;
    }

    [Fact]
    public async Task EmployeesPageReadsItsListsAndTheOpenedEmployee()
    {
        await using var api = await FarmApiSession.StartAsync();
        var employees = Employees(api);

        var ana = (await employees.GetEmployeeDto(31))!;
        // LastWorked is counted relative to the test run, so the seeded work days must also be
        // relative to today.
        Assert.Equal(("Lopez", "Berry Farm Pty Ltd", new DateTime(2024, 2, 1), Today.AddDays(-1)), (ana.LastName, ana.ContractorName, ana.StartDate, ana.LastWorked));
        var lastWorked = (await employees.GetLastWorkedInfoAllAsync()).Result.ToDictionary(a => a.EmployeeId, a => a.LastWorked);
        // The indexer throws if any of the three employees has no last-worked row.
        Assert.Equal([new DateTime(2025, 11, 20), Today.AddDays(-3), Today.AddDays(-1)], new[] { 32, 33, 34 }.Select(id => lastWorked[id]));
        // Only active employees holding a visa; Ben's has lapsed with him.
        Assert.Equal([31, 34], (await employees.GetExpiringVisasAsync()).Result.Select(v => v.EmployeeId));
        Assert.Contains((await employees.GetTaxTypesAsync()).Result, t => t.TaxType == "whm");
        // The tag numbers come back sorted, with 101 and 102 ahead of 201.
        Assert.Equal([101, 102, 201], (await new TagNumberWebQuery(api.Client).PullAllAsync()).Result.Select(t => t.Number));
    }

    [Fact]
    public async Task EmployeeEditorReadsHistoryLeaveAccountsAndWorkerFarms()
    {
        await using var api = await FarmApiSession.StartAsync();
        var employees = Employees(api);

        var history = (await employees.GetEmploymentHistory(31)).Result;
        // Employee 31 has one employment, with contractor 7, and two sets of pay conditions within
        // it.
        Assert.Equal((7, 2), (Assert.Single(history.Records).ContractorId, history.Vars.Length));
        // Leave balances add up the accruals: two weeks of annual leave accrued, one day taken.
        var annual = (await employees.GetEmployeeEntitlements(31)).Result.Single(e => e.EntitlementTypeId == 1);
        // The balance is accrued plus taken: 5.84 + (-3.8) = 2.04.
        Assert.Equal((2.04m, 5.84m, -3.8m), (annual.Balance, annual.Accrued, annual.Taken));
        Assert.Equal(4, (await employees.GetEmployeeAccruals(31)).Result.Count());
        // Of employee 31's two accounts, the first is open and the second is closed.
        Assert.Equal([false, true], (await employees.GetAccounts(31)).Result.Select(a => a.IsClosed));
        Assert.Equal(4, (await employees.GetWorkDaysAsync(31)).Result.Count());
        // Worker 501 is the same person on two farms, with a different local employee id on each.
        Assert.Equal([("BERRY1", "31"), ("HILL2", "231")], (await employees.GetWorkerFarms(501)).Select(f => (f.FarmCode, f.EmployeeId)));
        // A second visa counts a working holiday maker's days; a resident has none.
        Assert.Equal(4, (await employees.GetSecondVisaWorkSummary(31))!.DaysWorked);
        // A null summary, rather than zero days, means the employee has no second-visa work to
        // count.
        Assert.Null(await employees.GetSecondVisaWorkSummary(33));
    }

    [Fact]
    public async Task PeopleReportsAddUpHoursAndRates()
    {
        await using var api = await FarmApiSession.StartAsync();
        var employees = Employees(api);
        var reports = new EmployeeReportWebQuery(api.Client);

        // The award rate with the casual loading, or the employee's own rate.
        var payVars = (await reports.GetPayVars(Today)).Result.ToDictionary(p => p.EmployeeId);
        // For employee 31 the 31.75 is not a custom rate.
        Assert.Equal((31.75m, false), (payVars[31].HourlyRate, payVars[31].IsCustomRate));
        // Employee 33's base rate of 26.5 is their own custom rate.
        Assert.Equal((26.5m, true), (payVars[33].HourlyRateBase, payVars[33].IsCustomRate));
        // The window runs from eight days back to today, for employee 31 only.
        var weeks = (await reports.GetWeeklyHoursAsync(Today.AddDays(-8), Today, [31])).Result.ToArray();
        Assert.Equal((22.5m, 14.5m), (weeks.Sum(w => w.HoursWorked), weeks.Sum(w => w.PieceworkHours)));
        // The rows come back ordered by employee id.
        Assert.Equal([(31, 15.5m), (33, 6m), (34, 8m)], (await reports.GetAccumulatedHoursAsync(Today, 38, 7)).Result.Select(r => (r.EmployeeId, r.AccumulatedHours)));
        Assert.Equal([31, 33], (await employees.Search(Today.AddDays(-8), Today, 1)).Result);
        // The third argument filters the search: 1 keeps employees 31 and 33, and null returns all
        // three.
        Assert.Equal([31, 33, 34], (await employees.Search(Today.AddDays(-8), Today, null)).Result);
        // Contractor 8 has exactly one employee in the week that holds the day three days ago.
        Assert.Equal("Cal", Assert.Single(await employees.GetDtosForContractor(8, YummyWeek.FromDate(Today.AddDays(-3)))).FirstName);
        Assert.Equal(2, (await employees.GetEmployeeDtos([31, 34])).Result.Count());
    }

    [Fact]
    public async Task DongaShowsItsOccupantsAndTheRentTheyOwe()
    {
        await using var api = await FarmApiSession.StartAsync();
        var dongas = new DongasWebQuery(api.Client);

        Assert.Equal(["D1", "D2"], (await dongas.GetDongasAsync()).Select(d => d.DongaNumber));
        // Donga 1 holds two occupants, listed by first name.
        Assert.Equal(["Ana", "Cal"], (await dongas.GetDongaOccupants(1)).Select(e => e.FirstName));
        // A week's rent for each week begun: Ana's five weeks less three paid, Cal's two unpaid.
        Assert.Equal([(31, 160m), (33, 160m)], (await dongas.GetCurrentRentInfoAsync()).Select(r => (r.EmployeeId, r.AmountOwing!.Value)));
        // These are employee 31's weekly audit rows, one for each week, with the owing amount of
        // each.
        Assert.Equal([80m, 80m, 80m, 80m, 160m], (await dongas.GetWeeklyRentAudit(31)).Select(w => w.Owing));
        Assert.Equal(2, Assert.Single(await dongas.GetPreviousOccupancyRecordsAsync(31)).DongaId);
        // Employee 33's current occupancy is in donga 1, while employee 31's previous record is in
        // donga 2.
        Assert.Equal(1, (await dongas.GetDongaOccupancyRecordAsync(33)).DongaId);
    }

    [Fact]
    public async Task BsbCheckNamesTheBankOrSaysInvalid()
    {
        await using var api = await FarmApiSession.StartAsync();
        var bsbs = new BSBValidationQuery(api.Client);

        // A recognised BSB returns the bank's short name; an unknown one returns the literal
        // "Invalid".
        Assert.Equal(("CBA", "Invalid"), (await bsbs.ValidateBSB("062-000"), await bsbs.ValidateBSB("999-999")));
    }

    [Fact]
    public async Task EditedDeactivatedAndActivatedEmployeeReopensChanged()
    {
        await using var api = await FarmApiSession.StartAsync();
        var (send, employees) = (Stream(api), Employees(api));

        var ana = (await employees.GetEmployeeDto(31))!;
        // The update must land before the deactivation, since both change the same employee. The
        // edited copy changes only email and knownAs.
        await Sent(send, new UpdateEmployeeDtoCommand(Guid.NewGuid(), Edited(ana, ("email", "ana.lopez@workers.test"), ("knownAs", "Annie"))), new DeactivateEmployeeCommand(Guid.NewGuid(), 31, "Left"));
        var reopened = (await employees.GetEmployeeDto(31))!;
        // The contractor name read back is unchanged, so the update kept the fields it did not
        // touch.
        Assert.Equal(("ana.lopez@workers.test", "Annie", false, "Berry Farm Pty Ltd"), (reopened.Email, reopened.KnownAs, reopened.IsActive, reopened.ContractorName));
        // The Performance page reloads its session's workers with the change.
        var picking = new PickSessionWebQuery(api.Client);
        // The single pick session of yesterday is the one whose worker list should now show
        // employee 31 as inactive.
        var session = Assert.Single((await picking.GetSessionsAsync(DateTime.Today.AddDays(-1))).Result!);
        // The session data holds its own copy of each worker's active flag, and that copy reflects
        // the deactivation.
        Assert.False((await picking.GetSessionDataAsync(session.GetVars())).Result!.Single(w => w.EmployeeId == 31).IsActive);
        // Activating is an event, sent over the Service Bus.
        var (stream, events) = await api.FarmStreamAsync();
        await stream.SendAsync(new EmployeeActivatedEvent(Guid.NewGuid(), 31));
        // The activation only reaches the server when the syncer runs, so the reload comes after
        // it.
        Assert.True((await events.SyncAllNow()).Success);
        Assert.True((await employees.GetEmployeeDto(31))!.IsActive);
    }

    [Fact]
    public async Task ContractorsAreAddedRenamedAndEnabledForStp()
    {
        await using var api = await FarmApiSession.StartAsync();
        var (send, contractors) = (Stream(api), new ContractorWebQuery(api.Client));

        // Contractor 8 is read so that its copy can be edited by name below.
        var coast = (await contractors.GetAllAsync()).Single(c => c.Id == 8);
        // The new contractor is added with id -1, so its real id is not known to the test.
        await Sent(send, new AddContractorCommand(Guid.NewGuid(), Contractor.CreateEmpty(-1, "Valley Pickers")), new UpdateContractorCommand(Guid.NewGuid(), Edited(coast, ("contractorName", "Coast Crew Hire"))));
        // The new contractor is looked up by name to find the id it was given, which the STP
        // command needs.
        var valley = (await contractors.GetAllAsync()).Single(c => c.ContractorName == "Valley Pickers");
        await Sent(send, new EnableEmployerSTPCommand(Guid.NewGuid(), valley.Id, "", "Valley Pickers", "Valley Pickers"));
        // All three contractors read back STP-ready, including the renamed one, in this order.
        Assert.Equal([("Berry Farm Pty Ltd", true), ("Coast Crew Hire", true), ("Valley Pickers", true)], (await contractors.GetAllAsync()).Select(c => (c.ContractorName, c.IsStpReady)));
    }

    [Fact]
    public async Task DongasAndTheirOccupancyChangeAsSaved()
    {
        await using var api = await FarmApiSession.StartAsync();
        var (send, dongas) = (Stream(api), new DongasWebQuery(api.Client));

        // Id 0 adds a new donga D3, and id 2 updates D2 to a capacity of 3.
        await Sent(send, new DongaAddOrUpdateCommand(Guid.NewGuid(), new Donga(0, "D3", 3, 70, 140, "Creek side", 1)), new DongaAddOrUpdateCommand(Guid.NewGuid(), new Donga(2, "D2", 3, 95, 190, "North block", 1)));
        Assert.Equal([("D1", 4), ("D2", 3), ("D3", 3)], (await dongas.GetDongasAsync()).Select(d => (d.DongaNumber, d.Capacity)));
        // Cal hands his key back; Dee moves into the new donga.
        await Sent(send, new ReturnKeyAndUnassignFromDongaCommand(Guid.NewGuid(), 4, Today), new DongaOccupancyAddOrUpdateCommand(Guid.NewGuid(), new DongaOccupancyRecord(-1, 3, 34, Today, null, 70, 140, true, Today, null)));
        // After the key return only one occupant remains in donga 1.
        Assert.Equal(["Ana"], (await dongas.GetDongaOccupants(1)).Select(e => e.FirstName));
        // The returned key shows on employee 33's previous occupancy record, dated today.
        Assert.Equal(Today, Assert.Single(await dongas.GetPreviousOccupancyRecordsAsync(33)).KeyReturnedOn);
        // Employee 34's current occupancy is now in donga 3, the one added above.
        Assert.Equal(3, (await dongas.GetDongaOccupancyRecordAsync(34)).DongaId);
    }

    [Fact]
    public async Task LeaveIsZeroedAndTheZeroUndone()
    {
        await using var api = await FarmApiSession.StartAsync();
        var (send, employees) = (Stream(api), Employees(api));
        // Reads employee 31's annual leave balance, entitlement type 1, and fails unless exactly
        // one such entitlement exists.
        async Task<decimal> AnnualLeave() => (await employees.GetEmployeeEntitlements(31)).Result.Single(e => e.EntitlementTypeId == 1).Balance;

        await Sent(send, new ZeroEmployeeEntitlementsCommand(Guid.NewGuid(), 31, Today, 1));
        // The zeroing is recorded as an accrual with no payslip, which is how it is told apart
        // from accruals made by pay runs.
        var zero = Assert.Single((await employees.GetEmployeeAccruals(31)).Result, a => a.PayslipId == null);
        // The zeroing accrual is the negative of the earlier 2.04 balance, so the balance comes to
        // 0.
        Assert.Equal((0m, -2.04m), (await AnnualLeave(), zero.Quantity));
        // The zeroing is undone by its accrual id, which is why that id is read first. Once
        // removed, the balance goes back to 2.04.
        await Sent(send, new DeleteLastEmployeeEntitlementZeroCommand(Guid.NewGuid(), 31, 7, 1, zero.Id));
        Assert.Equal(2.04m, await AnnualLeave());
    }

    [Fact]
    public async Task PayRatesChangeLevelBasisAndCustomRateFromTheDate()
    {
        await using var api = await FarmApiSession.StartAsync();
        var (send, reports) = (Stream(api), new EmployeeReportWebQuery(api.Client));
        // The Monday on or before five days ago, used as the effective date for every change sent
        // below.
        var monday = YummyWeek.GetMondayBack(Today.AddDays(-5));

        // All three changes take effect from the same Monday, and the last one clears employee
        // 33's custom rate.
        await Sent(send, new SetEmployeeLevelCommand(Guid.NewGuid(), [31, 33], "Level 3", monday, false), new SetEmployeeBasisCommand(Guid.NewGuid(), [31], "F", monday, false),
            new ClearCustomRateCommand(Guid.NewGuid(), [33], monday));
        var payVars = (await reports.GetPayVars(monday)).Result.ToDictionary(p => p.EmployeeId);
        // Employee 33's basis stays C because only employee 31's basis was changed. Both read back
        // with that Monday as their pay rate effective date.
        Assert.Equal([("Level 3", "F", false, monday), ("Level 3", "C", false, monday)], new[] { 31, 33 }.Select(id => (payVars[id].ClassificationLevel, payVars[id].EmploymentBasis, payVars[id].IsCustomRate, payVars[id].PayRateEffectiveDate)));
    }

    [Fact]
    public async Task AccountsAreOpenedAdjustedClosedAndDeleted()
    {
        await using var api = await FarmApiSession.StartAsync();
        var (send, employees) = (Stream(api), Employees(api));

        // The order of the commands matters. The account opened first becomes id 3, which the
        // close command then refers to. Account 1's repayment changes to 40, and account 2 is
        // deleted.
        await Sent(send, new OpenEmployeeAccountCommand(Guid.NewGuid(), new EmployeeAccount(null, 31, Today, "Phone advance", 200, 25, "Phone repayment", 6, null, false, DateTimeOffset.Now, null)),
            new AdjustEmployeeAccountCommand(Guid.NewGuid(), 1, new DateTime(2025, 11, 3), 160, 40, "Bond repayment", null), new CloseEmployeeAccountCommand(Guid.NewGuid(), 3, Today),
            new DeleteEmployeeAccountCommand(Guid.NewGuid(), 2));
        // Only accounts 1 and 3 remain: account 1 still open with its repayment changed to 40, and
        // account 3 closed with the 25 repayment it was opened with.
        Assert.Equal([(1, 40m, false), (3, 25m, true)], (await employees.GetAccounts(31)).Result.Select(a => (a.AccountId!.Value, a.AutoRepayment!.Value, a.IsClosed)));
    }

    [Fact]
    public async Task EmploymentHistoryChangesArePlannedAndReadBack()
    {
        await using var api = await FarmApiSession.StartAsync();
        var (send, employees) = (Stream(api), Employees(api));
        var start = new DateTime(2024, 2, 1);

        // These run in order. The scheduled setup and the moved transition change the pay
        // conditions within employment 31 before it is terminated today and a new employment with
        // contractor 8 begins tomorrow.
        await Sent(send, new ScheduleEmploymentPaySetupCommand(Guid.NewGuid(), 31, new DateTime(2026, 1, 5), "whm", "C", "Level 3", null),
            new MoveEmploymentPayTransitionCommand(Guid.NewGuid(), 31, new DateTime(2025, 7, 1), new DateTime(2025, 8, 1)),
            new TerminateEmploymentCommand(Guid.NewGuid(), 31, start, 7, Today), new BeginEmploymentCommand(Guid.NewGuid(), 31, Today.AddDays(1), 8, "whm", "C", "Level 1", 26m),
            new MaterializeLegacyEmploymentCommand(Guid.NewGuid(), 34, Today));
        var ana = (await employees.GetEmploymentHistory(31)).Result;
        // The old employment ends today, and the new one starts tomorrow with no end date.
        Assert.Equal([(7, start, (DateTime?)Today), (8, Today.AddDays(1), null)], ana.Records.Select(r => (r.ContractorId, r.StartDate, r.TerminationDate)));
        // The moved transition now reads 1 August instead of 1 July. The conditions sorted by date
        // also include the schedule and the new employment.
        Assert.Equal([start, new DateTime(2025, 8, 1), new DateTime(2026, 1, 5), Today.AddDays(1)], ana.Vars.Select(v => v.EffectiveDate));
        // The contractor name shown is already contractor 8's, even though that employment begins
        // tomorrow.
        Assert.Equal("Coast Crew", (await employees.GetEmployeeDto(31))!.ContractorName);
        // Dee's legacy employment is made from her first day worked, with her record's conditions.
        var dee = (await employees.GetEmploymentHistory(34)).Result;
        // Yesterday is the first day worked, and the created employment has a single set of pay
        // conditions.
        Assert.Equal((Today.AddDays(-1), "Level 1"), (Assert.Single(dee.Records).StartDate, Assert.Single(dee.Vars).ClassificationLevel));
        // An employment that does not exist cannot be deleted.
        Assert.Contains("employment", (await send(new DeleteEmploymentRecordCommand(Guid.NewGuid(), 31, new DateTime(2020, 1, 1), 7))).Message, StringComparison.OrdinalIgnoreCase);
    }
}
