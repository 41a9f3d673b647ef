using Xunit;
using Yummy.Client.Employees;
using Yummy.Client.Finance;
using Yummy.Client.Packing.PunnetIssue;
using Yummy.Payroll;
using Yummy.Client.Payroll;
using Yummy.Client.Picking;
using Yummy.Client.Weather;
using Yummy.Types;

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

        Assert.Equal(new[] { "Ana", "Ben" }, employees.Select(a => a.FirstName));
        var day = Assert.Single(picking);
        Assert.Equal(("North block", "B", 420.5m), (day.LocationName, day.DivisionCode, Assert.Single(day.UnitStats).KgsPicked));
        Assert.Equal(2, paygCount);
        var paid = Assert.Single(pickingPay);
        Assert.Equal((841.0m, true), (paid.Cost, paid.Approved));
        Assert.Equal((PayRunState.Finalised, PayRunState.Unknown), (runState, unknownRun));
        Assert.Equal(18.5, Assert.Single(weather).OutdoorTemperature);
    }
}
