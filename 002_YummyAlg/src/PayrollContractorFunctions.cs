using System.Collections.Generic;
using System.Linq;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using Yummy.Contractors;
using Yummy.Financial;
using Yummy.Payroll;

namespace Yummy.Alg;

/// <summary>
/// A contractor's weekly payroll costs turned into what the farm pays for them.
/// </summary>
public static class PayrollContractorFunctions
{
	/// <summary>
	/// The week's report for the contractor: gross, super and rent from the weekly costs, the
	/// supervision and workcover as the contractor's rates of the gross.
	/// </summary>
	public static ContractorPayrollReport MapToContractorReport(PayrollContractorWeeklyCost cost, Contractor contractor)
	{
		var gross = cost.GetGross();
		return new ContractorPayrollReport(contractor.Id, contractor.ContractorName, cost.Week, gross, cost.GetSuper(),
			gross * contractor.Commission, gross * contractor.WorkCover, cost.GetRent(), cost.GSTRate);
	}

	/// <summary>
	/// The weekly costs of the contractors as the business's payroll costs over the given
	/// locations: each location's gross wages and super, with the contractor's commission,
	/// workcover and payroll tax rates of that location's gross. Costs of a contractor not given
	/// are left out.
	/// </summary>
	public static FSharpList<PayrollCost> PayrollContractorWeeklyCostsToBusinessPayrollCosts(
		IEnumerable<PayrollContractorWeeklyCost> weeklyCosts, IEnumerable<Contractor> contractors, int[] locations) =>
		FsPayrollCosts.MapToPayrollCosts(
			ListModule.OfSeq(weeklyCosts.SelectMany(w =>
			{
				var contractor = contractors.FirstOrDefault(c => c.Id == w.ContractorId);
				if (contractor is null)
					return [];
				var gross = w.Costs.Where(a => !PayrollCostConstants.NonGrossCosts.Contains(a.Expense)).ToArray();
				var business = gross.GroupBy(a => a.LocationId).SelectMany(l =>
				{
					var locGross = l.Sum(a => a.Cost);
					return new[]
					{
						new LocationCost(PayrollCosts.LabelCommission, l.Key, locGross * contractor.Commission),
						new LocationCost(PayrollCosts.LabelWorkcover, l.Key, locGross * contractor.WorkCover),
						new LocationCost("Payroll Tax", l.Key, locGross * contractor.PayrollTax),
					};
				});
				return gross.Concat(w.Costs.Where(a => a.Expense == PayrollCostConstants.Super)).Concat(business);
			})),
			locations);
}
