/*
 * Checks how payroll costs become business payroll reports, with super, payroll tax and cost ex
 * GST worked out per employer. Weekly costs are combined per business without changing the total.
 * It also checks how two labour-cost projections are reconciled and how a single-touch payroll pay
 * event is built from a payee's summary. A second class calls the F# functions that reduce payroll
 * costs to a standard set of expenses per location.
 */
using Xunit;
using Yummy.Contractors;
using Yummy.Financial;
using Yummy.Payroll;
using Yummy.Payroll.LabourCosts;

namespace Program.Tests;

public class PayrollJobsTests
{
    /// <summary>
    /// A contractor with the given id and internal flag and, as the last argument, a payroll tax
    /// rate; every other field is fixed.
    /// </summary>
    static Contractor Employer(int id, bool isInternal, decimal payrollTax = 0m)
        => new(id, "Farm Co", null, 0m, 0m, isInternal, null, null, null, 51824753556, "Farm Co Pty Ltd", "1 Road", "Town", "QLD", 4000,
            null, null, null, null, null, null, null, null, false, false, true, null, null, true, null, null, false, null, null, payrollTax);

    /// <summary>
    /// A cost-centre row whose dimensions are all fixed except cost type and activity, so rows
    /// match whenever those two agree.
    /// </summary>
    static CostCentreCost Wage(int costTypeId, string activity, decimal cost, decimal hours)
        => new("PK", "Packing", "200", 3, "QLD", "North", "Shed", "300", "ORG", "Labour", "6100", 9, activity, costTypeId, "Wages", cost, hours);

    [Fact]
    public void PayrollCosts_BecomeBusinessReports()
    {
        // In-house costs for business 5 over one week: a single basic cost of 1000, a 40-hour wage
        // row and a −150 tax row.
        var costs = new PayrollCosts(PayrollCosts.ReportTypeInHouse, 5, new DateTime(2026, 3, 2), new DateTime(2026, 3, 8),
            [new BasicCost("Packing", 1, 3, "PK", 1000m)],
            [Wage(1, "Packing", 1000m, 40m), CostCentreCost.Basic((int)PayslipItemTypes.Tax, "Tax", -150m)]);

        // The employer is internal, so its report is the in-house kind. Super is 1000 × 0.12 =
        // 120.
        var report = (InHousePayrollReport)PayrollCosts.ToBusinessReports([costs], [Employer(5, true, payrollTax: 0.05m)], 0.1m, 0.12m).Single();

        // Super is worked out on ordinary time at the rate given, and payroll tax on the gross.
        Assert.Equal(1000m, report.GrossWage);
        Assert.Equal(120m, report.Super);
        // Cost ex GST is 1000 + 120 = 1120. The payroll tax row is 1000 × 0.05 = 50.
        Assert.Equal(1120m, report.CostExGst);
        Assert.Contains(report.CostCentres.Costs, a => a.CostTypeId == (int)PayCostType.PayrollTax && a.Cost == 50m);
        // The full breakdown scales the gross rows up to the cost ex GST.
        Assert.Equal(1120m, ((IBusinessPayrollReport)report).GetFullCostBreakdown().Sum(a => a.Cost));
    }

    [Fact]
    public void CombinedPayPeriods_KeepEachBusinesssCostCentreRows()
    {
        // One week of costs for one business, running six days past its start.
        PayrollCosts Week(string type, int id, DateTime start, decimal wage) => new(type, id, start, start.AddDays(6),
            [new BasicCost("Packing", 1, 3, "PK", wage)], [Wage(1, "Packing", wage, 40m)]);
        var contractors = new[] { Employer(5, true, payrollTax: 0.05m), Employer(6, false, payrollTax: 0.05m) };
        contractors[1].SetOptions(false, false);
        var start = new DateTime(2026, 3, 2);
        // Two businesses over two weeks, with the weeks interleaved.
        var weeks = new[] { Week(PayrollCosts.ReportTypeInHouse, 5, start, 1000m), Week(PayrollCosts.ReportTypeContractor, 6, start, 800m),
            Week(PayrollCosts.ReportTypeInHouse, 5, start.AddDays(7), 500m), Week(PayrollCosts.ReportTypeContractor, 6, start.AddDays(7), 200m) };

        // Combine merges each business's weeks before the reports are built.
        var season = PayrollCosts.ToBusinessReports(PayrollCosts.Combine(weeks), contractors, 0.1m, 0.12m).ToArray();

        Assert.Equal(new[] { 5, 6 }, season.Select(a => a.ContractorId));
        // In house 1000 + 500 = 1500; contractor 800 + 200 = 1000.
        Assert.Equal(new[] { 1500m, 1000m }, season.Select(a => a.GrossWage));
        // Payroll tax on the season's gross in house, on gross and super for the contractor.
        Assert.Contains(season[0].CostCentres.Costs, a => a.CostTypeId == (int)PayCostType.PayrollTax && a.Cost == 75m);
        // In house 1500 × 0.05 = 75; contractor (1000 + 1000 × 0.12) × 0.05 = 56.
        Assert.Contains(season[1].CostCentres.Costs, a => a.CostTypeId == (int)PayCostType.PayrollTax && a.Cost == 56m);
        // Combining leaves the total cost ex GST the same as reporting each week on its own.
        Assert.Equal(PayrollCosts.ToBusinessReports(weeks, contractors, 0.1m, 0.12m).Sum(a => a.CostExGst), season.Sum(a => a.CostExGst));
    }

    [Fact]
    public void LabourCostProjections_AreReconciled()
    {
        var legacy = new[] { Wage(1, "Packing", 600m, 24m), Wage(1, "Packing", 400m, 16m) };
        var candidate = new[] { Wage(1, "Packing", 1000m, 40m) };
        // Legacy rows of 600 and 400 (24 and 16 hours) match a single candidate row of 1000 and 40
        // hours, so rows with the same dimensions are compared in total.
        Assert.True(LabourCostCompatibility.CompareProjections(legacy, candidate).IsCompatible);

        // The candidate now has 990 under the old dimensions, and 10 under a picking row that
        // legacy lacks; the total is still 1000.
        var drifted = LabourCostCompatibility.CompareProjections(legacy, [Wage(1, "Packing", 990m, 40m), Wage(2, "Picking", 10m, 0m)]);

        Assert.False(drifted.IsCompatible);
        Assert.Contains(drifted.Differences, a => a.Kind == LabourCostCompatibilityDifferenceKind.DimensionalAmount);
        Assert.Contains(drifted.Differences, a => a.Kind == LabourCostCompatibilityDifferenceKind.MissingLegacyDimension);
        // Gross pay is the same in total, but wages moved from hourly to piece rates.
        Assert.DoesNotContain(drifted.Differences, a => a.ContractMember == nameof(IPayCosts.GrossPay));
    }

    [Fact]
    public void StpEvent_IsBuiltFromAPayRun()
    {
        var payEvent = new STPEventViewModel { OrgABN = "51824753556" };
        var summary = new PaygSummary
        {
            EmployeeId = 12, TaxFileNumber = 123456782, FirstName = "Sam", LastName = "Lee", AddrHomeState = "qld",
            PaymentStartDate = new DateTime(2025, 7, 1), PaymentEndDate = new DateTime(2026, 3, 8),
            GrossYTD = 30000m, TaxYTD = -4500m, SuperYTD = 3450m,
        };
        // Errors collect in this string, which AddPayslip appends to by reference.
        string errors = "";

        // AddPayslip returns true when the payee is added.
        Assert.True(Yummy.Payroll.Stp.StpUtil.AddPayslip(summary, payEvent, ref errors));

        var payee = payEvent.EventRecords.Single();
        Assert.Equal("", errors);
        Assert.Equal(30000m, payEvent.GetGrossPay());
        // Withholding is sent positive.
        Assert.Equal(4500m, payEvent.GetTax());
        // Super comes back as a double, and the tax file number as text.
        Assert.Equal(3450d, payee.SuperGuaranteeAmount);
        Assert.Equal("123456782", payee.PayeeTFN);

        // A payee added twice, or under another payer, is refused and reported.
        Yummy.Payroll.Stp.StpUtil.AddPayslip(summary, payEvent, ref errors);
        Assert.Single(payEvent.EventRecords);
        Assert.Contains("already in the pay event", errors);
    }
}

/// <summary>
/// Calls the F# payroll cost and finance functions from C#.
/// </summary>
public class YummyAlgTests
{
    [Fact]
    public void PayrollCosts_AreReducedToTheStandardExpenses()
    {
        // Wages are split over locations 1 and 2, and super is at location 1 only.
        var costs = new[]
        {
            new PayrollCost("Wages", [new LocationCost("Wages", 1, 600m), new LocationCost("Wages", 2, 400m)]),
            new PayrollCost("Super", [new LocationCost("Super", 1, 110m)]),
        };

        var expenses = Yummy.Alg.FsPayrollCosts.ToExpenseCosts(costs).ToArray();
        // Wages are summed 600 + 400 = 1000. The standard set follows the order of the names
        // given, and Rent, which has no cost, is added at 0.
        var standard = Yummy.Alg.Finance.ExpandToStandardSet(expenses, ["Super", "Wages", "Rent"])!;

        Assert.Equal([("Super", 110m), ("Wages", 1000m), ("Rent", 0m)], standard.Select(a => (a.Expense, a.Cost)));
    }

    [Fact]
    public void LocationCosts_FillEveryLocation()
    {
        // The function takes an F# list, so the array is converted first. The two location 2 rows
        // sum to 500.
        var grid = Yummy.Alg.FsPayrollCosts.MapToPayrollCosts(
            Microsoft.FSharp.Collections.ListModule.OfArray(new[] { new LocationCost("Wages", 2, 400m), new LocationCost("Wages", 2, 100m) }),
            [1, 2]).Single();

        // A location without costs still gets a zero line under the same expense.
        Assert.Equal([("Wages", 1, 0m), ("Wages", 2, 500m)], grid.LocationCosts.Select(a => (a.Expense, a.LocationId, a.Cost)));
    }
}
