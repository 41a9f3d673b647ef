/*
 * Reads a season's financial figures through the web queries against a farm API session. It reads
 * first for the session's starting farm, then for HILL2 after the client's base address is
 * switched to HILL2's connections. The expected values are fixed, so each assertion checks that a
 * query reaches the right endpoint, farm and season. The last part builds a
 * ProductionWeeksAssembler from the queries and the reporting functions and runs it on a season
 * two years back.
 */
using Xunit;
using Yummy.Alg;
using Yummy.Client.Agronomy;
using Yummy.Client.Central;
using Yummy.Client.Contractors;
using Yummy.Client.Finance;
using Yummy.Client.Lists;
using Yummy.Client.Payroll;
using Yummy.Client.Picking;
using Yummy.Client.Sales;
using Yummy.Financial;
using Yummy.Payroll;
using Yummy.Types;

namespace Program.Tests;

/// <summary>
/// The Financial screen's reads of a season through the 001 queries FarmAppService composes: the
/// farm's cultivar income, picking stats, punnet sales, field production and finished pay runs' costs.
/// </summary>
public class FinancialReadsTests
{
    [Fact]
    public async Task ASeasonsCostsIncomeAndPickingAreTheFarmsOfThatSeason()
    {
        await using var api = await FarmApiSession.StartAsync();
        // The screen opens on the season of today.
        var season = YummySeason.FromDate(DateTime.Today, 7);

        Assert.Equal(18420m, Assert.Single(await new FinancialWebQuery(api.Client, false).GetCultivarIncomeAsync(season)).Sales);
        // The flag and the season both differ from the call above, so two distinct figures show
        // both of them reach the request.
        Assert.Equal(15310.50m, Assert.Single(await new FinancialWebQuery(api.Client, true).GetCultivarIncomeAsync(season.GetLastSeason())).Sales);
        Assert.Equal(2, (await new DailyPickingWebQuery(api.Client).GetSeasonAsync(season, false)).Count());
        Assert.Equal(new[] { 120, 95 }, (await new SalesReportingWebQuery(api.Client).GetPunnetSalesAsync(season)).Select(s => s.TrayCount));
        // Production days are counted from the season start. For example, a day 9 days ago is
        // expected as (today − 9 days − StartDate).Days, so the list is built from today and holds
        // in any season.
        Assert.Equal(new[] { 9, 5, 2, 1, 0 }.Select(n => (DateTime.Today.AddDays(-n) - season.StartDate).Days), (await new ProductionWebQuery(api.Client).GetFieldProductionAsync(season)).Select(d => d.Day));

        // The finished pay runs' costs make the contractors' business reports, as the Financial tab builds them.
        var paySeason = new YummySeason(new YummyYear(2025), 7);
        var costs = (await new PayrollCostWebQuery(api.Client).GetPayPeriodsAsync(paySeason.StartDate, paySeason.EndDate)).ToArray();
        // Entity 7's first gross cost is written as 2704.00 − 915.00 = 1789.00, with 915.00 shown
        // as entity 8's cost in the second row. Entity 7 appears again with 976.00 in the third
        // row.
        Assert.Equal(new[] { (7, 2704.00m - 915.00m), (8, 915.00m), (7, 976.00m) }, costs.Take(3).Select(c => (c.EntityId, c.GetGrossCosts().Sum(e => e.Cost))));
        var reports = PayrollCosts.ToBusinessReports(costs, await new ContractorWebQuery(api.Client).GetAllAsync(), 0.1M, 0.11M);
        // One report per pay period cost, matched against the contractors from the API, so no cost
        // is dropped or duplicated.
        Assert.Equal(costs.Length, reports.Count());
        Assert.True(await new PayrunWebQuery(api.Client).IsPayrunDoneAsync(YummyWeek.FromDate(new DateTime(2026, 1, 5))));

        // After the switch, every later query on the same client reads HILL2's figures.
        await api.Client.UpdateBaseAddress(await new ConnectionsWebQuery(api.Client).GetConnectionsAsync("HILL2"));
        Assert.Equal(8960m, Assert.Single(await new FinancialWebQuery(api.Client, false).GetCultivarIncomeAsync(season)).Sales);
        Assert.Equal(40, Assert.Single(await new SalesReportingWebQuery(api.Client).GetPunnetSalesAsync(season)).TrayCount);
        Assert.Equal(151m, Assert.Single(await new DailyPickingWebQuery(api.Client).GetSeasonAsync(season, true)).UnitStats.Sum(u => u.KgsPicked));
        // The Production tab two seasons back, before Hill Farm's first config, as FarmAppService composes its assembler.
        var assembler = new ProductionWeeksAssembler(new PayrollCostWebQuery(api.Client), new LiveWageCostWebQuery(api.Client), new PayrunWebQuery(api.Client),
            new ContractorWebQuery(api.Client), new FieldWebQuery(api.Client), new ProductionWebQuery(api.Client), new SalesReportingWebQuery(api.Client), new PunnetTypeWebQuery(api.Client),
            new SaleLocalQuery(new CentralSaleWebQuery(api.Client), new MemorySaleStore(), new CustomerWebQuery(api.Client)), new OrgConfigWebQuery(api.Client), api.Logger,
            Agronomy.FillMissingPlantsWithAverage, Agronomy.FieldProductionDaysToWeeks, Agronomy.FieldProductionWeeksToMatrix,
            SalesReporting.UsedPunnetTypes, SalesReporting.PunnetSaleDaysToWeeks, SalesReporting.PunnetSaleWeeksToMatrix,
            PayrollContractorFunctions.PayrollContractorWeeklyCostsToBusinessPayrollCosts, FsPayrollCosts.ToExpenseCosts, Finance.ExpandToStandardSet,
            SalesReporting.BreakPackoutWeekly, SalesReporting.CalculateWeeklyCharges, SalesReporting.CalculateKgs);
        // The season two back is passed with a factor of 1.1 and two empty lists. The first week
        // must start at the week containing that season's start, and the wages over every week
        // must sum to 0.
        var weeks = (await assembler.Assemble(season.GetLastSeason().GetLastSeason(), 1.1, [], [])).ToArray();
        Assert.Equal((YummyWeek.FromDate(season.GetLastSeason().GetLastSeason().StartDate).StartDate, 0m), (weeks[0].PeriodStart, weeks.Sum(w => w.WagesTotal)));
    }
}
