/*
 * Checks ProductionWeeksAssembler, which builds a season's weekly figures from production, sales,
 * punnet types and wages. Its queries are faked with DispatchProxy, while its F# calculation
 * functions are the real ones. Paid wages come from the pay-run query when the pay run is done,
 * and otherwise from the live query. Further tests narrow the figures by division and location,
 * and split packout and charges by grade and type.
 */
using System.Reflection;
using Xunit;
using Yummy.Agronomy;
using Yummy.Alg;
using Yummy.Central;
using Yummy.Contractors;
using Yummy.Financial;
using Yummy.List;
using Yummy.Logging;
using Yummy.Packing;
using Yummy.Payroll;
using Yummy.Sales;
using Yummy.Types;

namespace Program.Tests;

public class ProductionWeeksTests
{
    /// <summary>An interface answered by the calls given by method name.</summary>
    public class Fake<T> : DispatchProxy
    {
        readonly Dictionary<string, Func<object?[], object?>> calls = [];
        protected override object? Invoke(MethodInfo? method, object?[]? args)
            => calls.TryGetValue(method!.Name, out var call) ? call(args ?? []) : throw new NotSupportedException(method.Name);
        public static T Of(params (string Method, Func<object?[], object?> Call)[] calls)
        {
            // DispatchProxy creates T as a Fake<T>; the cast through object reaches the handler
            // table.
            var proxy = Create<T, Fake<T>>();
            foreach (var (name, call) in calls)
                ((Fake<T>)(object)proxy!).calls[name] = call;
            return proxy;
        }
    }

    static readonly DateTime Day = new(2025, 3, 4);
    /// <summary>
    /// The season and the week that hold the test day.
    /// </summary>
    static readonly YummySeason Season = YummySeason.FromDate(Day, 7);
    static readonly YummyWeek Week = YummyWeek.FromDate(Day);

    /// <summary>
    /// A punnet type with the given id, grams, punnets per tray and division; the remaining fields
    /// are fixed.
    /// </summary>
    static PunnetType Punnet(int id, int grams, int perTray, string division)
        => new(id, "p" + id, "P" + id, grams, perTray, false, id, null, "T", "P", null, "punnet", "tray", division);

    static PalletTray Tray(int punnetTypeId, string grade, int trays, decimal? price)
        => new(null, Guid.NewGuid(), punnetTypeId, Guid.Empty, "L", grade, trays, price, null, null);

    static SaleCharge Charge(int type, decimal amount) => new(Guid.NewGuid(), null, 1, type, "c", amount, true);

    /// <summary>
    /// One sale holding a single pallet with the given trays and charges.
    /// </summary>
    static Sale SaleOn(DateTime day, PalletTray[] trays, SaleCharge[] charges)
        => new("ORG", 1, Guid.NewGuid(), day, day, "u", "u", 1, 1, "", day, null, "", [new Pallet(null, null, Guid.NewGuid(), day, null, null, 1, null, null, day, null, null, null, null, trays, null)],
            "", day, null, null, null, false, charges, null, null, 1, []);

    /// <summary>
    /// In-house costs for business 5 spanning the given week.
    /// </summary>
    static PayrollCosts Costs(YummyWeek week, params BasicCost[] costs)
        => new(PayrollCosts.ReportTypeInHouse, 5, week.StartDate, week.EndDate, costs, []);

    static ProductionWeeksAssembler Assembler()
    {
        // Finds which season day number maps to the test day; First throws if none of 0 to 399
        // does.
        var dayNumber = Enumerable.Range(0, 400).First(d => Season.GetDateFromDayNumber(d) == Day);
        var employer = new Contractor(5, "Farm Co", null, 0m, 0m, true, null, null, null, 51824753556, "Farm Co Pty Ltd", "1 Road", "Town", "QLD", 4000,
            null, null, null, null, null, null, null, null, false, false, true, null, null, true, null, null, false, null, null, 0.05m);
        var nextWeek = Week.GetNextWeek();
        // A wage query that returns the costs only when asked about the start of the given week,
        // and nothing for any other week.
        IPayrollCostQuery wages(YummyWeek paidWeek, PayrollCosts costs) => Fake<IPayrollCostQuery>.Of(("GetPayPeriodsAsync",
            a => Task.FromResult<IEnumerable<PayrollCosts>>((DateTime)a[0]! == paidWeek.StartDate ? [costs] : [])));

        // As FarmAppService composes it: the paid and live wage queries, then the 002 functions.
        return new ProductionWeeksAssembler(
            wages(Week, Costs(Week, new BasicCost("Picking", 1, 3, "B", 1000m), new BasicCost("Packing", 2, 3, "B", 400m), new BasicCost("Rent", 3, 3, "B", 60m))),
            wages(nextWeek, Costs(nextWeek, new BasicCost("Picking", 1, 4, "S", 700m))),
            Fake<IPayrunQuery>.Of(("IsPayrunDoneAsync", a => Task.FromResult(((YummyWeek)a[0]!).Equals(Week)))),
            Fake<IContractorQuery>.Of(("GetAllAsync", a => Task.FromResult<IEnumerable<Contractor>>([employer]))),
            Fake<IFieldQuery>.Of(("GetFieldsAsync", a => Task.FromResult<IEnumerable<Field>>(
                [new Field(2024, 1, null, null, 1000, null, 3, "one"), new Field(2024, 2, null, null, null, null, 4, "two")]))),
            Fake<IProductionQuery>.Of(("GetFieldProductionAsync", a => Task.FromResult<IEnumerable<FieldProductionDay>>(
                [new FieldProductionDay(dayNumber, 1, 500, 50), new FieldProductionDay(dayNumber, 2, 300, 30)]))),
            Fake<ISalesReportingQuery>.Of(("GetPunnetSalesAsync", a => Task.FromResult<IEnumerable<PunnetSaleDay>>(
                [new PunnetSaleDay(Day, 1, 40, 1200m), new PunnetSaleDay(Day, 2, 10, 300m)]))),
            Fake<IPunnetTypeQuery>.Of(("GetAllAsync", a => Task.FromResult<IEnumerable<PunnetType>>([Punnet(1, 250, 15, "B"), Punnet(2, 500, 8, "S")]))),
            Fake<ISaleQuery>.Of(("GetSeasonAsync", a => Task.FromResult<IEnumerable<Sale>>([SaleOn(Day,
                [Tray(1, "1", 20, 30m), Tray(1, "1.1", 10, 30m), Tray(1, "2", 5, null), Tray(2, "1", 10, 30m)],
                [Charge(1, 50m), Charge(2, 20m), Charge(3, 7m)])]))),
            Fake<IOrgConfigQuery>.Of(("GetGSTRateAsync", a => Task.FromResult(0.1m))),
            Fake<ILoggerFacade>.Of(("Log", a => null)),
            Agronomy.FillMissingPlantsWithAverage, Agronomy.FieldProductionDaysToWeeks, Agronomy.FieldProductionWeeksToMatrix,
            SalesReporting.UsedPunnetTypes, SalesReporting.PunnetSaleDaysToWeeks, SalesReporting.PunnetSaleWeeksToMatrix,
            PayrollContractorFunctions.PayrollContractorWeeklyCostsToBusinessPayrollCosts, FsPayrollCosts.ToExpenseCosts, Finance.ExpandToStandardSet,
            SalesReporting.BreakPackoutWeekly, SalesReporting.CalculateWeeklyCharges, SalesReporting.CalculateKgs);
    }

    [Fact]
    public async Task SeasonWeeks_AreAssembledFromProductionSalesAndWages()
    {
        // Empty division and location lists narrow nothing.
        var data = (await Assembler().Assemble(Season, 1.1, [], [])).ToArray();

        // The first row starts at the week that holds the season's start.
        Assert.Equal(YummyWeek.FromDate(Season.StartDate).StartDate, data[0].PeriodStart);
        var week = data.Single(a => a.PeriodStart == Week.StartDate);
        // Both fields picked; 40 trays of 15 x 250 g and 10 of 8 x 500 g sold (190 kg of the 720
        // packable), the trays split by grade.
        Assert.Equal((800d, 80d, 50, 680, 530d), (week.PickedKgs, week.PickedRubbishKgs, week.SoldTrays, week.SoldPunnets, week.PackShedWasteKgs));
        // Premium is 20 × 3.75 + 10 × 4 = 115; B grade is 10 × 3.75; seconds are 5 × 3.75.
        Assert.Equal((115d, 37.5d, 18.75d), (week.PackedKgsPremium, week.PackedKgsBGrade, week.PackedKgsSeconds));
        // The 5 unpriced trays are estimated at that week's 30 a tray, after the 77 of charges.
        Assert.Equal((1200m, 900m, 300m, 0m), (week.SalesGross, week.SalesPremium, week.SalesBGrade, week.SalesSeconds));
        // Charges are 50 + 20 + 7 = 77, so net is 1123. The 5 estimated trays at 30 bring it to
        // 1273.
        Assert.Equal((50m, 20m, 7m, 1123m, 1273m), (week.Freight, week.Royalties, week.OtherSalesCharges, week.SalesNet, week.SalesEstimated));
        // Paid wages with 5% payroll tax on the gross; rent is kept apart.
        Assert.Equal((1000m, 400m, 1470m, 1470m, 60m), (week.WagesPicking, week.WagesPacking, week.WagesTotal, week.ProductionCost, week.Rent));
        // The next week's pay run is not done, so its wages are the live ones.
        Assert.Equal(735m, data.Single(a => a.PeriodStart == Week.GetNextWeek().StartDate).WagesTotal);
    }

    [Fact]
    public async Task DivisionAndLocationChoices_NarrowEveryFigureButCharges()
    {
        var week = (await Assembler().Assemble(Season, 1.1, ["S"], [4])).Single(a => a.PeriodStart == Week.StartDate);

        // Only field 2's 300 kg, type 2's 10 trays, 10 × 4 = 40 kg and 300 of sales are in
        // division S or location 4.
        Assert.Equal((300d, 10, 40d, 300m), (week.PickedKgs, week.SoldTrays, week.PackedKgsPremium, week.SalesGross));
        // The paid week's wages are all in division B, so none remain. Charges are not narrowed:
        // 300 − 77 = 223.
        Assert.Equal((0m, 223m), (week.WagesTotal, week.SalesNet));
    }

    [Fact]
    public void Packout_BandsGradesAndCharges_SplitByType()
    {
        // A single type of 1 kg a tray.
        PunnetType[] types = [Punnet(1, 1000, 1, "B")];
        var sale = SaleOn(Day, [Tray(1, "1", 1, 1m), Tray(1, "1.1", 2, 1m), Tray(1, "1.2", 4, 1m), Tray(1, "X", 8, null), Tray(9, "1", 16, 1m)],
            [Charge(1, 1m), Charge(4, 2m), Charge(6, 4m)]);

        // 1 and below premium, up to the hard grade B grade, above it or unreadable seconds;
        // trays of other punnet types are left out.
        var pack = SalesReporting.BreakPackoutWeekly([sale], types, 1.1).Single();
        // Trays of grade 1, 1.1 and 1.2 + X give 1, 2 and 4 + 8 kg. X is unpriced, so the sales
        // are 1, 2 and 4. The 16 trays of type 9 are left out.
        Assert.Equal((1d, 2d, 12d, 1m, 2m, 4m), (pack.KgsPremium, pack.KgsBGrade, pack.KgsSeconds, pack.SalesPremium, pack.SalesBGrade, pack.SalesSeconds));

        var charges = SalesReporting.CalculateWeeklyCharges([sale, SaleOn(Day.AddDays(7), [], [Charge(2, 8m)])]).ToArray();
        // Type 1 charges are freight, type 2 royalties, and types 4 and 6 together make up the 6
        // of other charges; each week gets its own row.
        Assert.Equal([new SaleChargesWeek(Week, 1m, 0m, 6m), new SaleChargesWeek(Week.GetNextWeek(), 0m, 8m, 0m)], charges);
    }
}
