using System;
using System.Collections.Generic;
using System.Linq;
using Yummy.Contractors;
using Yummy.Financial;

namespace Yummy.Payroll;

/// <summary>
/// A recruiter's payroll report for a period: the wages of the workers it placed, which another
/// business pays and reports, and the commission it charges on them. Only the commission is the
/// recruiter's cost, so farm totals of gross wages leave these reports out.
/// </summary>
public class RecruiterPayrollReport(DateTime periodStart, DateTime periodEnd, int contractorId,
                                    string businessName, string businessABN, decimal grossWage,
                                    decimal commission, CostCentres costCentres)
                                    : IBusinessPayrollReport
{
    public DateTime PeriodStart { get; private set; } = periodStart;
    public DateTime PeriodEnd { get; private set; } = periodEnd;
    public int ContractorId { get; private set; } = contractorId;
    public string BusinessName { get; private set; } = businessName;
    public string BusinessABN { get; private set; } = businessABN;
    public decimal GrossWage { get; private set; } = grossWage;
    public decimal Commission { get; private set; } = commission;
    public CostCentres CostCentres { get; private set; } = costCentres;

    public decimal CostExGst => Commission;

    /// <summary>
    /// Figures come from the cost centre costs when there are any, else from the report's costs;
    /// the commission is the recruiter's rate on the gross unless the costs carry one.
    /// </summary>
    public static RecruiterPayrollReport FromCosts(PayrollCosts costs, Contractor employer)
    {
        IPayCosts source = costs;
        CostCentres? costCentres = null;
        if (costs.CostCentreCosts != null && costs.CostCentreCosts.Any())
        {
            costCentres = new CostCentres(costs.CostCentreCosts);
            source = costCentres;
        }
        var commission = source.Commission != 0 ? source.Commission : employer.Commission * source.GrossPay;
        return new RecruiterPayrollReport(costs.FirstDay, costs.LastDay, employer.Id, employer.GetOfficialName(),
            employer.ABN.ToString(), source.GrossPay, commission, costCentres);
    }
}
