using Yummy.Agronomy;
using Yummy.Central;
using Yummy.Contractors;
using Yummy.List;
using Yummy.Logging;
using Yummy.Payroll;
using Yummy.Sales;
using Yummy.Types;

namespace Yummy.Financial;

/// <summary>
/// Puts together each week of a season's production, wages and sales as ProductionData, from the
/// queries it is given and the production, sales and payroll functions handed in with them.
/// Wages of a week whose pay run is done come from the paid costs, otherwise from the live costs.
/// </summary>
public class ProductionWeeksAssembler
{
    private readonly IPayrollCostQuery wageQuery;
    private readonly IPayrollCostQuery liveWageQuery;
    private readonly IPayrunQuery payrunQuery;
    private readonly IContractorQuery contractorQuery;
    private readonly IFieldQuery fieldQuery;
    private readonly IProductionQuery productionQuery;
    private readonly ISalesReportingQuery salesReportingQuery;
    private readonly IPunnetTypeQuery punnetTypeQuery;
    private readonly ISaleQuery saleQuery;
    private readonly IOrgConfigQuery orgConfigQuery;
    private readonly ILoggerFacade logger;
    private readonly Func<Field[], Field[]> fillMissingPlants;
    private readonly Func<IEnumerable<FieldProductionDay>, YummySeason, IEnumerable<FieldProductionWeek>> fieldDaysToWeeks;
    private readonly Func<IEnumerable<FieldProductionWeek>, Field[], IEnumerable<FieldProductionWeekMatrix>> fieldWeeksToMatrix;
    private readonly Func<IEnumerable<PunnetSaleDay>, PunnetType[], PunnetType[]> usedPunnetTypes;
    private readonly Func<IEnumerable<PunnetSaleDay>, YummySeason, IEnumerable<PunnetSaleWeek>> punnetSaleDaysToWeeks;
    private readonly Func<IEnumerable<PunnetSaleWeek>, PunnetType[], IEnumerable<PunnetSaleWeekMatrix>> punnetSaleWeeksToMatrix;
    private readonly Func<IEnumerable<PayrollContractorWeeklyCost>, IEnumerable<Contractor>, int[], IEnumerable<PayrollCost>> toBusinessPayrollCosts;
    private readonly Func<IEnumerable<PayrollCost>, IEnumerable<ExpenseCost>> toExpenseCosts;
    private readonly Func<ExpenseCost[], string[], ExpenseCost[]> expandToStandardSet;
    private readonly Func<IEnumerable<Sale>, PunnetType[], double, IEnumerable<PackoutWeek>> breakPackoutWeekly;
    private readonly Func<IEnumerable<Sale>, IEnumerable<SaleChargesWeek>> calculateWeeklyCharges;
    private readonly Func<PunnetSaleWeekMatrix, decimal> calculateKgs;

    public ProductionWeeksAssembler(IPayrollCostQuery wageQuery, IPayrollCostQuery liveWageQuery, IPayrunQuery payrunQuery,
        IContractorQuery contractorQuery, IFieldQuery fieldQuery, IProductionQuery productionQuery,
        ISalesReportingQuery salesReportingQuery, IPunnetTypeQuery punnetTypeQuery, ISaleQuery saleQuery,
        IOrgConfigQuery orgConfigQuery, ILoggerFacade logger,
        Func<Field[], Field[]> fillMissingPlants,
        Func<IEnumerable<FieldProductionDay>, YummySeason, IEnumerable<FieldProductionWeek>> fieldDaysToWeeks,
        Func<IEnumerable<FieldProductionWeek>, Field[], IEnumerable<FieldProductionWeekMatrix>> fieldWeeksToMatrix,
        Func<IEnumerable<PunnetSaleDay>, PunnetType[], PunnetType[]> usedPunnetTypes,
        Func<IEnumerable<PunnetSaleDay>, YummySeason, IEnumerable<PunnetSaleWeek>> punnetSaleDaysToWeeks,
        Func<IEnumerable<PunnetSaleWeek>, PunnetType[], IEnumerable<PunnetSaleWeekMatrix>> punnetSaleWeeksToMatrix,
        Func<IEnumerable<PayrollContractorWeeklyCost>, IEnumerable<Contractor>, int[], IEnumerable<PayrollCost>> toBusinessPayrollCosts,
        Func<IEnumerable<PayrollCost>, IEnumerable<ExpenseCost>> toExpenseCosts,
        Func<ExpenseCost[], string[], ExpenseCost[]> expandToStandardSet,
        Func<IEnumerable<Sale>, PunnetType[], double, IEnumerable<PackoutWeek>> breakPackoutWeekly,
        Func<IEnumerable<Sale>, IEnumerable<SaleChargesWeek>> calculateWeeklyCharges,
        Func<PunnetSaleWeekMatrix, decimal> calculateKgs)
    {
        this.wageQuery = wageQuery;
        this.liveWageQuery = liveWageQuery;
        this.payrunQuery = payrunQuery;
        this.contractorQuery = contractorQuery;
        this.fieldQuery = fieldQuery;
        this.productionQuery = productionQuery;
        this.salesReportingQuery = salesReportingQuery;
        this.punnetTypeQuery = punnetTypeQuery;
        this.saleQuery = saleQuery;
        this.orgConfigQuery = orgConfigQuery;
        this.logger = logger;
        this.fillMissingPlants = fillMissingPlants;
        this.fieldDaysToWeeks = fieldDaysToWeeks;
        this.fieldWeeksToMatrix = fieldWeeksToMatrix;
        this.usedPunnetTypes = usedPunnetTypes;
        this.punnetSaleDaysToWeeks = punnetSaleDaysToWeeks;
        this.punnetSaleWeeksToMatrix = punnetSaleWeeksToMatrix;
        this.toBusinessPayrollCosts = toBusinessPayrollCosts;
        this.toExpenseCosts = toExpenseCosts;
        this.expandToStandardSet = expandToStandardSet;
        this.breakPackoutWeekly = breakPackoutWeekly;
        this.calculateWeeklyCharges = calculateWeeklyCharges;
        this.calculateKgs = calculateKgs;
    }

    /// <summary>
    /// One ProductionData a week, from the season's first week to the week of today or of the
    /// season's end, whichever is earlier, in date order.
    /// <list type="bullet">
    /// <item>Picked kgs (packable and rubbish) are the field production of the fields in the
    /// chosen locations.</item>
    /// <item>Sold trays, punnets and the packout by grade (maxHardGrade bands B grade from
    /// seconds) count the punnet types of the chosen divisions; pack shed waste is the packable
    /// kgs picked less the kgs of the punnets sold.</item>
    /// <item>Sales are what the priced trays fetched; freight, royalties and other charges are
    /// per sale, so they count whole whatever the division; the estimate is the net sales with
    /// unpriced trays at their punnet type's price that week.</item>
    /// <item>Wages are the contractors' business payroll costs (gross, super, commission,
    /// workcover and payroll tax) of the chosen divisions and locations; picking is the Picking
    /// cost and packing the packing areas. Production cost is the total wages; no packaging cost
    /// is recorded. Rent is what the workers paid in rent.</item>
    /// </list>
    /// Empty division codes or location ids mean every division or location.
    /// </summary>
    public async Task<IEnumerable<ProductionData>> Assemble(YummySeason season, double maxHardGrade, string[] divisionCodes, int[] locationIds)
    {
        divisionCodes ??= [];
        locationIds ??= [];
        bool inDivision(string code) => divisionCodes.Length == 0 || divisionCodes.Contains(code);
        bool inLocation(int? id) => locationIds.Length == 0 || (id.HasValue && locationIds.Contains(id.Value));

        var lastDay = DateTime.Today < season.EndDate ? DateTime.Today : season.EndDate;
        var weeks = new List<YummyWeek>();
        for (var week = YummyWeek.FromDate(season.StartDate); week.StartDate <= lastDay; week = week.GetNextWeek())
            weeks.Add(week);

        var fieldsT = fieldQuery.GetFieldsAsync(season);
        var productionT = productionQuery.GetFieldProductionAsync(season);
        var punnetSalesT = salesReportingQuery.GetPunnetSalesAsync(season);
        var punnetTypesT = punnetTypeQuery.GetAllAsync();
        var salesT = saleQuery.GetSeasonAsync(season);
        var contractorsT = contractorQuery.GetAllAsync();

        var fields = fillMissingPlants((await fieldsT).Where(f => inLocation(f.Location)).ToArray());
        var picked = fieldWeeksToMatrix(fieldDaysToWeeks(await productionT, season), fields).ToArray();

        var punnetTypes = (await punnetTypesT).Where(p => inDivision(p.DivisionCode)).ToArray();
        var punnetSales = (await punnetSalesT).ToArray();
        var sold = punnetSaleWeeksToMatrix(punnetSaleDaysToWeeks(punnetSales, season), usedPunnetTypes(punnetSales, punnetTypes)).ToArray();

        var sales = (await salesT).Where(s => s.SaleDate.Date >= season.StartDate && s.SaleDate.Date <= season.EndDate).ToArray();
        var packout = breakPackoutWeekly(sales, punnetTypes, maxHardGrade).ToArray();
        var charges = calculateWeeklyCharges(sales).ToArray();
        var prices = Sale.EstimateWeeklyPrices(sales, punnetTypes).ToList();

        var contractors = (await contractorsT).ToArray();
        var weekWages = new List<(YummyWeek Week, ExpenseCost[] Expenses, decimal Rent)>();
        foreach (var week in weeks)
        {
            var costQuery = await payrunQuery.IsPayrunDoneAsync(week) ? wageQuery : liveWageQuery;
            var payCosts = await costQuery.GetPayPeriodsAsync(week.StartDate, week.EndDate);
            var gstRate = payCosts.Any() ? await orgConfigQuery.GetGSTRateAsync(week.StartDate) : decimal.Zero;
            // As PayrollContractorWeeklyCost.From: a contractor charging no GST has no GST rate.
            var weekly = payCosts.Select(pc => new PayrollContractorWeeklyCost(pc.EntityId, week,
                ((IPayCosts)pc).GST == decimal.Zero ? decimal.Zero : gstRate,
                pc.Costs.Where(c => inDivision(c.DivisionCode) && inLocation(c.LocationId))
                    .Select(c => new LocationCost(c.Label, c.LocationId, c.Cost)).ToArray())).ToArray();
            var locations = locationIds.Length > 0 ? locationIds
                : weekly.SelectMany(w => w.Costs).Select(c => c.LocationId).Distinct().OrderBy(a => a).ToArray();
            weekWages.Add((week, toExpenseCosts(toBusinessPayrollCosts(weekly, contractors, locations)).ToArray(), weekly.Sum(w => w.GetRent())));
        }

        // Every week is laid out over the same expenses, those met in any week.
        var standardSet = weekWages.SelectMany(w => w.Expenses).Select(e => e.Expense).Distinct().ToArray();

        var data = weeks.Select(week =>
        {
            var pick = picked.FirstOrDefault(a => a.Week.Equals(week));
            var sale = sold.FirstOrDefault(a => a.Week.Equals(week));
            var pack = packout.FirstOrDefault(a => a.Week.Equals(week));
            var charge = charges.FirstOrDefault(a => a.Week.Equals(week));
            var wages = weekWages.First(a => a.Week.Equals(week));
            var expenses = expandToStandardSet(wages.Expenses, standardSet) ?? [];

            var packable = pick?.TotalPackable ?? 0;
            var rubbish = pick?.TotalRubbish ?? 0;
            var soldKgs = sale == null ? 0 : (double)calculateKgs(sale);
            var salesGross = pack == null ? 0m : pack.SalesPremium + pack.SalesBGrade + pack.SalesSeconds;
            var salesNet = salesGross - (charge == null ? 0m : charge.Freight + charge.Royalties + charge.Other);
            var unpricedValue = sales.Where(s => YummyWeek.FromDate(s.SaleDate).Equals(week))
                .SelectMany(s => s.Trays)
                .Where(t => !t.TrayPrice.HasValue && punnetTypes.Any(p => p.PunnetTypeId == t.PunnetTypeId))
                .Sum(t => t.TrayCount * (prices.FirstOrDefault(p => p.Week.Equals(week) && p.PunnetTypeId == t.PunnetTypeId)?.TrayPrice ?? 0m));
            var wagesTotal = expenses.Sum(e => e.Cost);

            return new ProductionData(week.StartDate, packable + rubbish, rubbish,
                sale == null ? 0 : sale.PunnetTypes.Zip(sale.TrayCounts, (p, trays) => trays * p.DefaultTrayCount).Sum(),
                sale == null ? 0 : sale.TrayCounts.Sum(),
                pack?.KgsPremium ?? 0, pack?.KgsBGrade ?? 0, pack?.KgsSeconds ?? 0, packable - soldKgs,
                expenses.Where(e => e.Expense == PayrollCostConstants.Picking).Sum(e => e.Cost),
                expenses.Where(e => PayrollCostConstants.WageAreasPacking.Contains(e.Expense)).Sum(e => e.Cost),
                wagesTotal, null, wagesTotal,
                salesGross, pack?.SalesPremium ?? 0m, pack?.SalesBGrade ?? 0m, pack?.SalesSeconds ?? 0m,
                charge?.Freight ?? 0m, charge?.Royalties ?? 0m, charge?.Other ?? 0m, salesNet,
                salesNet + unpricedValue, wages.Rent);
        }).ToArray();

        logger.Log($"Production weeks assembled for season {season.SeasonStartDate.Year}: {data.Length} weeks", Category.Debug);
        return data;
    }
}
