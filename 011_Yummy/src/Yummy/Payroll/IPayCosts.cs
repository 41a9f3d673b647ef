using System.Collections.Generic;
using System.Linq;

namespace Yummy.Payroll;

/// <summary>
/// Payroll totals worked out from a set of costs keyed by PayslipItemTypes (pay items, 1 to 999)
/// and PayCostType (business on-costs, 1000 and up). Deductions and tax are held as negative
/// amounts, as on a payslip; super guarantee and employer contributions are positive and are not
/// paid to the worker.
/// </summary>
public interface IPayCosts
{
    IEnumerable<ICost> GetCosts();

    private decimal Sum(int from, int to) => GetCosts().Where(a => a.CostTypeId >= from && a.CostTypeId <= to).Sum(a => a.Cost);
    private decimal Sum(PayslipItemTypes type) => Sum((int)type, (int)type);

    /// <summary>Wage items, codes 1 to 99.</summary>
    decimal GrossWages => Sum(1, (int)PayslipItemTypes.MaxGross);
    /// <summary>Ordinary time earnings: wage codes below MinimumNonOTE.</summary>
    decimal GrossOTE => Sum(1, (int)PayslipItemTypes.MinimumNonOTE - 1);
    /// <summary>Earnings super guarantee is worked out on; salary sacrificed wages are still in the wage items.</summary>
    decimal QualifyingEarnings => GrossOTE;
    /// <summary>Allowances outside gross wages, codes 141 to 199.</summary>
    decimal Allowances => Sum((int)PayslipItemTypes.AllowanceDeductableNonOTEMin, (int)PayslipItemTypes.AllowanceMax);
    /// <summary>
    /// W1 gross: wages plus the STP allowances (141 to 156) less salary sacrifice (held negative).
    /// </summary>
    decimal GrossPay => GrossWages
        + Sum((int)PayslipItemTypes.AllowanceDeductableNonOTEMin, (int)PayslipItemTypes.AllowanceDeductableNonOTEMax)
        + SuperSalarySacrifice;
    decimal Tax => Sum(PayslipItemTypes.Tax);
    decimal SuperGuarantee => Sum(PayslipItemTypes.SuperGuarantee);
    decimal SuperSalarySacrifice => Sum(PayslipItemTypes.SuperSalarySacrifice);
    decimal SuperEmployerContribution => Sum(PayslipItemTypes.SuperEmployerContribution);
    /// <summary>Super owed to the fund: guarantee, employer contributions and the sacrificed amount.</summary>
    decimal SuperPayable => SuperGuarantee + SuperEmployerContribution - SuperSalarySacrifice;
    decimal Rent => Sum(PayslipItemTypes.Rent);
    decimal ChildSupportDeduction => Sum(PayslipItemTypes.ChildSupportDeduction);
    decimal ChildSupportGarnishee => Sum(PayslipItemTypes.ChildSupportGarnishee);
    decimal ChildSupportTotal => ChildSupportDeduction + ChildSupportGarnishee;
    /// <summary>Bonds, deposits and deductions, codes 200 to 279, rent excepted.</summary>
    decimal Deductions => Sum((int)PayslipItemTypes.Bond, (int)PayslipItemTypes.DeductionUserMax) - Rent;
    decimal Misc => Sum(PayslipItemTypes.Misc);
    /// <summary>Pay items past super that no other total counts, such as expense reimbursements.</summary>
    decimal OtherUntracked => Sum((int)PayslipItemTypes.SuperEmployerContribution + 1, (int)PayslipItemTypes.MaxPayId)
        - Allowances - Deductions - Rent - ChildSupportTotal - Misc;
    /// <summary>What the worker is paid: every pay item except the super the employer pays to the fund.</summary>
    decimal NetPay => Sum(1, (int)PayslipItemTypes.MaxPayId) - SuperGuarantee - SuperEmployerContribution
        - Sum(PayslipItemTypes.SuperOld);

    /// <summary>STP gross: wage codes up to MaxSTPGross, less bonuses which STP reports on their own.</summary>
    decimal StpGross => Sum(1, (int)PayslipItemTypes.MaxSTPGross) - StpBonusesAndCommissions;
    decimal StpBonusesAndCommissions => Sum(PayslipItemTypes.Bonus);
    decimal StpOvertime => Sum((int)PayslipItemTypes.OvertimeWage, (int)PayslipItemTypes.OvertimeSuperable);
    /// <summary>Other paid leave: annual, personal and TOIL leave taken, and leave loading.</summary>
    decimal StpPaidLeaveTypeO => Sum((int)PayslipItemTypes.AnnualLeave, (int)PayslipItemTypes.ToilOte) + Sum(PayslipItemTypes.AnnualLeaveLoading);
    /// <summary>Unused leave paid on termination.</summary>
    decimal StpPaidLeaveTypeU => Sum(PayslipItemTypes.AnnualLeaveUnused) + Sum(PayslipItemTypes.PersonalLeaveUnused);
    /// <summary>Leave cashed out in service.</summary>
    decimal StpPaidLeaveTypeC => Sum(PayslipItemTypes.AnnualLeaveCashout) + Sum(PayslipItemTypes.PersonalLeaveCashout);
    decimal StpPaidLeaveTypeW => Sum(PayslipItemTypes.PaidLeaveWorkerComp);
    decimal StpPaidLeaveTypeP => Sum(PayslipItemTypes.PaidLeaveParental);
    decimal StpPaidLeaveTypeA => Sum(PayslipItemTypes.PaidLeaveAncillary);

    decimal Commission => Sum((int)PayCostType.Commission, (int)PayCostType.Commission);
    decimal Workcover => Sum((int)PayCostType.Workcover, (int)PayCostType.Workcover);
    decimal PayrollTax => Sum((int)PayCostType.PayrollTax, (int)PayCostType.PayrollTax);
    decimal GST => Sum((int)PayCostType.Gst, (int)PayCostType.Gst);

    /// <summary>
    /// Allowances grouped by their STP allowance type; "other" allowances carry their ATO
    /// sub-type as the code beside, the rest none.
    /// </summary>
    IEnumerable<StpAllowance> GetStpAllowances() => GetCosts()
        .Select(a => (Codes: StpAllowance.CodesFor(a.CostTypeId), a.Cost))
        .Where(a => a.Codes != null)
        .GroupBy(a => a.Codes!.Value)
        .Select(g => new StpAllowance(g.Key.AuStp, g.Key.Payit, g.Sum(a => a.Cost)))
        .Where(a => a.Amount != 0)
        .OrderBy(a => a.AU_STP_code, System.StringComparer.Ordinal).ThenBy(a => a.Payit_code, System.StringComparer.Ordinal)
        .ToArray();
}

/// <summary>
/// Cost type ids for business on-costs, alongside the pay item codes of PayslipItemTypes.
/// </summary>
public enum PayCostType
{
    Hourly = PayslipItemTypes.HourlyWage,
    SuperGuarantee = PayslipItemTypes.SuperGuarantee,
    Gst = ChartOfAccounts.Gst,
    Commission = ChartOfAccounts.LabourHireCommission,
    Workcover = ChartOfAccounts.LabourHireWorkcover,
    PayrollTax = ChartOfAccounts.LabourHirePayrollTax,
}

/// <summary>
/// One STP allowance total: the ATO allowance type and the code that goes with it.
/// </summary>
public record StpAllowance(string AU_STP_code, string? Payit_code, decimal Amount)
{
    internal static (string AuStp, string? Payit)? CodesFor(int costTypeId) => (PayslipItemTypes)costTypeId switch
    {
        PayslipItemTypes.AllowanceLeadingHand => ("KN", null),
        PayslipItemTypes.AllowanceWetWeather => ("KN", null),
        PayslipItemTypes.AllowanceFirstAid => ("QN", null),
        PayslipItemTypes.AllowanceCar => ("CD", null),
        PayslipItemTypes.AllowanceLaundry => ("LD", null),
        PayslipItemTypes.AllowanceMeals => ("MD", null),
        PayslipItemTypes.AllowanceTools => ("TD", null),
        PayslipItemTypes.AllowanceQualification => ("QN", null),
        PayslipItemTypes.AllowanceAwardTransport => ("AD", null),
        PayslipItemTypes.AllowanceTravel => ("RD", null),
        PayslipItemTypes.AllowanceOtherGeneral => ("OD", "G1"),
        PayslipItemTypes.AllowanceOtherHomeOffice => ("OD", "H1"),
        PayslipItemTypes.AllowanceOtherNonDeductible => ("OD", "ND"),
        PayslipItemTypes.AllowanceOtherTransport => ("OD", "T1"),
        PayslipItemTypes.AllowanceOtherUniform => ("OD", "U1"),
        PayslipItemTypes.AllowanceOtherPrivateVehicle => ("OD", "V1"),
        _ => null
    };
}
