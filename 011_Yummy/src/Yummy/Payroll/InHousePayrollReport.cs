/*
 * Builds the payroll report for an internal employer, where the cost to the business is only gross
 * wage plus super. Each factory first gathers cost-centre rows from payslips, flat pay items or
 * stored payroll costs. AppendBusinessCosts then adds a super row when none exists, and a payroll
 * tax row when that tax is positive. Only after that are the rows wrapped in CostCentres. Create
 * reads every money figure from an IPayCosts source, so one CostCentres object often serves as
 * both the figures and the breakdown.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Yummy.Contractors;
using Yummy.Financial;
using Yummy.Types;

namespace Yummy.Payroll;

public class InHousePayrollReport(DateTime periodStart, DateTime periodEnd, int contractorId,
                                        string businessName, string businessABN, decimal grossWage,
                                        decimal paygTax, decimal super, decimal rent,
                                        decimal childSupport, decimal allowances, decimal deductions,
                                        decimal misc, decimal employeeNetPay, CostCentres costCentres)
                                        : IBusinessPayrollReport
{

    /// <summary>
    /// Net pay of the employee. For in-house, this does not take the
    /// full cost of employment into account since the associated payroll
    /// costs are kept as separate business costs.
    /// </summary>
    public decimal EmployeeNetPay { get; private set; } = employeeNetPay;
    public DateTime PeriodStart { get; private set; } = periodStart;
    public DateTime PeriodEnd { get; private set; } = periodEnd;
    public int ContractorId { get; private set; } = contractorId;
    public string BusinessName { get; private set; } = businessName;
    public string BusinessABN { get; private set; } = businessABN;
    public decimal GrossWage { get; private set; } = grossWage;
    public decimal PaygTax { get; private set; } = paygTax;
    public decimal Super { get; private set; } = super;
    public decimal Rent { get; private set; } = rent;
    public decimal ChildSupport { get; private set; } = childSupport;
    public decimal Allowances { get; private set; } = allowances;
    public decimal Deductions { get; private set; } = deductions;
    public decimal Misc { get; private set; } = misc;
    /// <summary>
    /// For in-house report, we only include gross wage and super so as not to
    /// double-count the other costs
    /// </summary>
    public decimal SubTotal => GrossWage + Super;
    public CostCentres CostCentres { get; private set; } = costCentres;

    /// <summary>
    /// GetFullCostBreakdown scales the gross-type rows (ids under 100) so that they sum to this
    /// value. For example, rows of 600 and 400 with CostExGst 1100 become 660 and 440.
    /// </summary>
    public decimal CostExGst => SubTotal;

    private static InHousePayrollReport Create(DateTime startDate, DateTime endDate,
                                                      IPayCosts s,
                                                      CostCentres costCentres,
                                                      Contractor employer)
    {
        // The report's Misc is the source's Misc plus OtherUntracked, and the ABN is stored as its
        // string form.
        return new InHousePayrollReport(startDate, endDate, employer.Id,
                    employer.GetOfficialName(), employer.ABN.ToString(),
                    s.GrossPay, s.Tax, s.SuperPayable, s.Rent, s.ChildSupportTotal,
                    s.Allowances, s.Deductions, s.Misc + s.OtherUntracked,
                    s.NetPay, costCentres);
    }

    /// <summary>
    /// Build a payroll report for an in-house contractor
    /// </summary>
    /// <param name="week"></param>
    /// <param name="payslips"></param>
    /// <param name="employer"></param>
    /// <returns></returns>
    public static InHousePayrollReport FromPayslips(YummyWeek week, IEnumerable<PayslipDisplayViewModel> payslips,
                                                           Contractor employer, decimal superRate)
    {
        var costs = CostCentreCost.From(payslips);
        // Business costs are appended before CostCentres is built, so that both the report figures
        // and the breakdown include the super and payroll tax rows.
        AppendBusinessCosts(costs, employer, superRate);
        var costCentres = new CostCentres(costs);
        return Create(week.StartDate, week.EndDate, costCentres, costCentres, employer);
    }

    public static InHousePayrollReport FromPayItems(YummyWeek week, IEnumerable<PayItemFlat> payitems, Contractor employer, decimal superRate)
    {
        var costs = CostCentreCost.From(payitems);
        AppendBusinessCosts(costs, employer, superRate);
        var costCentres = new CostCentres(costs);
        return Create(week.StartDate, week.EndDate, costCentres, costCentres, employer);
    }

    public static InHousePayrollReport FromCosts(PayrollCosts costs, Contractor employer, decimal superRate)
    {
        IPayCosts source = costs;
        // When no cost-centre rows come with the costs, this stays null and the PayrollCosts
        // totals are used as they are, with no business costs appended.
        CostCentres? costCentres = null;
        if ((costs.CostCentreCosts != null) && (costs.CostCentreCosts.Count() > 0))
        {
            // Copies the rows so that appending business costs leaves the list held by the
            // PayrollCosts unchanged.
            var centreCosts = new List<CostCentreCost>(costs.CostCentreCosts);
            AppendBusinessCosts(centreCosts, employer, superRate);
            costCentres = new CostCentres(centreCosts);
            source = costCentres;
        }
        return Create(costs.FirstDay, costs.LastDay, source, costCentres, employer);
    }

    /// <summary>
    /// Adds rows to the caller's list in place, so it must run before the list is wrapped for
    /// reporting. A super row already in the list is kept as it is; otherwise super is GrossOTE
    /// times superRate. Payroll tax is gross pay times the employer's PayrollTax rate, so a gross
    /// of 1000 at 0.05 adds a row of 50. A zero rate adds no row.
    /// </summary>
    public static void AppendBusinessCosts(List<CostCentreCost> costs, Contractor employer, decimal superRate)
    {
        IPayrollCostSource payroll = new CostCentres(costs);
        // Gross is read before any row is added, so the added rows never count toward the payroll
        // tax base.
        var gross = payroll.GrossPay;
        bool superExists = costs.Any(c => c.CostTypeId == (int)PayCostType.SuperGuarantee);
        decimal super;
        if (superExists)
        {
            super = payroll.SuperGuarantee;
        }
        else
        {
            super = payroll.GrossOTE * superRate;
        }
        // Add employer taxes to costs
        var payrollTax = employer.PayrollTax * gross;
        if (!superExists)
        {
            costs.Add(CostCentreCost.Basic((int)PayCostType.SuperGuarantee, "Super Guarantee", super));
        }
        if (payrollTax > 0)
        {
            costs.Add(CostCentreCost.Basic((int)PayCostType.PayrollTax, "Payroll Tax", payrollTax));
        }
    }
}
