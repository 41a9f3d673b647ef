/*
 * Checks the totals that payslips, period totals and cost buckets report through IPayCosts. Lines
 * are built from an item type and an amount, with optional quantity and hours. Each test reads its
 * totals through the same interface: gross and net pay, super, STP amounts and allowance groups,
 * business on-costs, and paid hours.
 */
using Xunit;
using Yummy.Payroll;

namespace Program.Tests;

public class PayCostsTests
{
    /// <summary>
    /// The item type is stored as its int value; every field except quantity, amount and hours is
    /// left empty.
    /// </summary>
    static PayslipItem Line(PayslipItemTypes type, decimal amount, decimal? quantity = null, decimal? hours = null)
        => new(0, 7, (int)type, null, null, quantity, null, amount, null, hours, null, null);

    static Payslip Slip(params PayslipItem[] items)
        => new(7, DateTime.Today, 1, 2, null, false, new DateTime(2026, 3, 2), new DateTime(2026, 3, 8),
            new DateTime(2026, 3, 11), null, null, null, "Sam", "res", "C", 1, items);

    [Fact]
    public void Payslip_TotalsAPayRun()
    {
        IPayCosts slip = Slip(
            Line(PayslipItemTypes.HourlyWage, 800m, quantity: 32m),
            Line(PayslipItemTypes.PieceRateWage, 200m, quantity: 400m, hours: 6m),
            Line(PayslipItemTypes.AllowanceLaundry, 50m),
            Line(PayslipItemTypes.Tax, -150m),
            Line(PayslipItemTypes.SuperSalarySacrifice, -100m),
            Line(PayslipItemTypes.SuperGuarantee, 110m),
            Line(PayslipItemTypes.Rent, -60m),
            Line(PayslipItemTypes.ChildSupportDeduction, -40m));

        // Only the two wage lines count toward gross wages, 800 + 200, leaving out the allowance
        // and the deductions.
        Assert.Equal(1000m, slip.GrossWages);
        // W1 gross: wages and the STP allowance, less the sacrificed super.
        Assert.Equal(950m, slip.GrossPay);
        Assert.Equal(-150m, slip.Tax);
        // The worker is paid everything but the super guarantee, which goes to the fund.
        Assert.Equal(700m, slip.NetPay);
        // The 110 guarantee plus the 100 sacrificed makes 210.
        Assert.Equal(210m, slip.SuperPayable);
        Assert.Equal(-100m, slip.ChildSupportTotal + slip.Rent);
        // Qualifying earnings are the 1000 of wages, without the laundry allowance.
        Assert.Equal(1000m, slip.QualifyingEarnings);
    }

    [Fact]
    public void StpAmounts_SplitGrossOvertimeBonusAndLeave()
    {
        // Each total gives the item type, quantity, amount and hours.
        IPayCosts ytd = new PayeePeriodTotals(1, 2, [
            new PayeeItemTotal((int)PayslipItemTypes.HourlyWage, 40m, 1000m, 40m),
            new PayeeItemTotal((int)PayslipItemTypes.Bonus, 1m, 300m, null),
            new PayeeItemTotal((int)PayslipItemTypes.OvertimeWage, 4m, 150m, 4m),
            new PayeeItemTotal((int)PayslipItemTypes.AnnualLeave, 8m, 200m, null),
            new PayeeItemTotal((int)PayslipItemTypes.AnnualLeaveCashout, 8m, 210m, null),
            new PayeeItemTotal((int)PayslipItemTypes.PaidLeaveWorkerComp, 8m, 220m, null)]);

        // Bonuses, overtime and leave are reported apart from the gross.
        Assert.Equal(1000m, ytd.StpGross);
        Assert.Equal(300m, ytd.StpBonusesAndCommissions);
        Assert.Equal(150m, ytd.StpOvertime);
        Assert.Equal(200m, ytd.StpPaidLeaveTypeO);
        Assert.Equal(210m, ytd.StpPaidLeaveTypeC);
        // Annual leave reports as type O, a leave cashout as type C, and workers' compensation
        // leave as type W.
        Assert.Equal(220m, ytd.StpPaidLeaveTypeW);
        // Overtime is not ordinary time, so super is not worked out on it.
        Assert.Equal(1000m + 300m + 200m + 210m, ytd.GrossOTE);
    }

    [Fact]
    public void StpAllowances_AreGroupedByAtoType()
    {
        // The tools allowance of 8 and −8 nets to zero, which is why only two groups come back.
        IPayCosts ytd = new CostBucket([
            Line(PayslipItemTypes.AllowanceLeadingHand, 20m),
            Line(PayslipItemTypes.AllowanceWetWeather, 5m),
            Line(PayslipItemTypes.AllowanceOtherUniform, 12m),
            Line(PayslipItemTypes.AllowanceTools, 8m),
            Line(PayslipItemTypes.AllowanceTools, -8m)]);

        var allowances = ytd.GetStpAllowances().ToArray();

        // Leading hand and wet weather are both task allowances; "other" carries its sub-type;
        // a total of zero is not reported.
        Assert.Equal(2, allowances.Length);
        // 20 + 5 are summed under one code.
        Assert.Equal(("KN", 25m), (allowances[0].AU_STP_code, allowances[0].Amount));
        Assert.Equal(new StpAllowance("OD", "U1", 12m), allowances[1]);
    }

    [Fact]
    public void BusinessOnCosts_AreNotPay()
    {
        IPayCosts costs = new CostBucket([
            Line(PayslipItemTypes.HourlyWage, 1000m),
            new PayeeItemTotal((int)PayCostType.PayrollTax, null, 50m, null),
            new PayeeItemTotal((int)PayCostType.Gst, null, 105m, null)]);

        // Payroll tax and GST are kept apart from pay, so net pay is just the 1000 wage.
        Assert.Equal(1000m, costs.NetPay);
        Assert.Equal(50m, costs.PayrollTax);
        Assert.Equal(105m, costs.GST);
        // A null item list gives no costs instead of failing.
        Assert.Equal(0m, new PayeePeriodTotals(1, 2, null!).GetCosts().Count());
    }

    [Fact]
    public void Payslip_PaidHoursCountHourlyQuantityAndPieceHours()
    {
        // Paid hours are 32 from the hourly line plus 6 from the piece line, 38 in all; the
        // bonus's quantity of 1 adds nothing.
        PayslipItem[] items = [
            Line(PayslipItemTypes.HourlyWage, 800m, quantity: 32m, hours: 32m),
            Line(PayslipItemTypes.PieceRateWage, 200m, quantity: 400m, hours: 6m),
            Line(PayslipItemTypes.Bonus, 50m, quantity: 1m)];

        // A piece-rate line's quantity counts units, so its hours are taken instead.
        Assert.Equal(38m, Payslip.GetPaidHours(items));
        // Worked hours come to the same 38 for these lines.
        Assert.Equal(38m, Payslip.GetWorkedHours(items));
    }
}
