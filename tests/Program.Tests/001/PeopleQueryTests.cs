using Xunit;
using Yummy.Client.DataStore;
using Yummy.Client.Employees;
using Yummy.Client.Work;
using Yummy.Types;

namespace Program.Tests;

/// <summary>
/// The People screens' reads through 001's employee, report, donga, tag number and BSB queries, as
/// FarmAppService composes them, against the farm API stand-in's seeded people.
/// </summary>
public class PeopleQueryTests
{
    static readonly DateTime Today = DateTime.Today;

    static EmployeeLocalQuery Employees(FarmApiSession api) =>
        new(new EmployeeDataStore(api.DbPath, api.Logger), new EmployeeMemoryStore(), new EmployeeWebQuery(api.Client), null);

    [Fact]
    public async Task EmployeesPageReadsItsListsAndTheOpenedEmployee()
    {
        await using var api = await FarmApiSession.StartAsync();
        var employees = Employees(api);

        var ana = (await employees.GetEmployeeDto(31))!;
        Assert.Equal(("Lopez", "Berry Farm Pty Ltd", new DateTime(2024, 2, 1), Today.AddDays(-1)), (ana.LastName, ana.ContractorName, ana.StartDate, ana.LastWorked));
        var lastWorked = (await employees.GetLastWorkedInfoAllAsync()).Result.ToDictionary(a => a.EmployeeId, a => a.LastWorked);
        Assert.Equal([new DateTime(2025, 11, 20), Today.AddDays(-3), Today.AddDays(-1)], new[] { 32, 33, 34 }.Select(id => lastWorked[id]));
        // Only active employees holding a visa; Ben's has lapsed with him.
        Assert.Equal([31, 34], (await employees.GetExpiringVisasAsync()).Result.Select(v => v.EmployeeId));
        Assert.Contains((await employees.GetTaxTypesAsync()).Result, t => t.TaxType == "whm");
        Assert.Equal([101, 102, 201], (await new TagNumberWebQuery(api.Client).PullAllAsync()).Result.Select(t => t.Number));
    }

    [Fact]
    public async Task EmployeeEditorReadsHistoryLeaveAccountsAndWorkerFarms()
    {
        await using var api = await FarmApiSession.StartAsync();
        var employees = Employees(api);

        var history = (await employees.GetEmploymentHistory(31)).Result;
        Assert.Equal((7, 2), (Assert.Single(history.Records).ContractorId, history.Vars.Length));
        // Leave balances add up the accruals: two weeks of annual leave accrued, one day taken.
        var annual = (await employees.GetEmployeeEntitlements(31)).Result.Single(e => e.EntitlementTypeId == 1);
        Assert.Equal((2.04m, 5.84m, -3.8m), (annual.Balance, annual.Accrued, annual.Taken));
        Assert.Equal(4, (await employees.GetEmployeeAccruals(31)).Result.Count());
        Assert.Equal([false, true], (await employees.GetAccounts(31)).Result.Select(a => a.IsClosed));
        Assert.Equal(4, (await employees.GetWorkDaysAsync(31)).Result.Count());
        Assert.Equal([("BERRY1", "31"), ("HILL2", "231")], (await employees.GetWorkerFarms(501)).Select(f => (f.FarmCode, f.EmployeeId)));
        // A second visa counts a working holiday maker's days; a resident has none.
        Assert.Equal(4, (await employees.GetSecondVisaWorkSummary(31))!.DaysWorked);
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
        Assert.Equal((31.75m, false), (payVars[31].HourlyRate, payVars[31].IsCustomRate));
        Assert.Equal((26.5m, true), (payVars[33].HourlyRateBase, payVars[33].IsCustomRate));
        var weeks = (await reports.GetWeeklyHoursAsync(Today.AddDays(-8), Today, [31])).Result.ToArray();
        Assert.Equal((22.5m, 14.5m), (weeks.Sum(w => w.HoursWorked), weeks.Sum(w => w.PieceworkHours)));
        Assert.Equal([(31, 15.5m), (33, 6m), (34, 8m)], (await reports.GetAccumulatedHoursAsync(Today, 38, 7)).Result.Select(r => (r.EmployeeId, r.AccumulatedHours)));
        Assert.Equal([31, 33], (await employees.Search(Today.AddDays(-8), Today, 1)).Result);
        Assert.Equal([31, 33, 34], (await employees.Search(Today.AddDays(-8), Today, null)).Result);
        Assert.Equal("Cal", Assert.Single(await employees.GetDtosForContractor(8, YummyWeek.FromDate(Today.AddDays(-3)))).FirstName);
        Assert.Equal(2, (await employees.GetEmployeeDtos([31, 34])).Result.Count());
    }

    [Fact]
    public async Task DongaShowsItsOccupantsAndTheRentTheyOwe()
    {
        await using var api = await FarmApiSession.StartAsync();
        var dongas = new DongasWebQuery(api.Client);

        Assert.Equal(["D1", "D2"], (await dongas.GetDongasAsync()).Select(d => d.DongaNumber));
        Assert.Equal(["Ana", "Cal"], (await dongas.GetDongaOccupants(1)).Select(e => e.FirstName));
        // A week's rent for each week begun: Ana's five weeks less three paid, Cal's two unpaid.
        Assert.Equal([(31, 160m), (33, 160m)], (await dongas.GetCurrentRentInfoAsync()).Select(r => (r.EmployeeId, r.AmountOwing!.Value)));
        Assert.Equal([80m, 80m, 80m, 80m, 160m], (await dongas.GetWeeklyRentAudit(31)).Select(w => w.Owing));
        Assert.Equal(2, Assert.Single(await dongas.GetPreviousOccupancyRecordsAsync(31)).DongaId);
        Assert.Equal(1, (await dongas.GetDongaOccupancyRecordAsync(33)).DongaId);
    }

    [Fact]
    public async Task BsbCheckNamesTheBankOrSaysInvalid()
    {
        await using var api = await FarmApiSession.StartAsync();
        var bsbs = new BSBValidationQuery(api.Client);

        Assert.Equal(("CBA", "Invalid"), (await bsbs.ValidateBSB("062-000"), await bsbs.ValidateBSB("999-999")));
    }
}
