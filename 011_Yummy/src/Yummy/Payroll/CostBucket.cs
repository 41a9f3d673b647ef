using System.Collections.Generic;
using System.Linq;

namespace Yummy.Payroll;

/// <summary>
/// Simple container for costs of the ICost variety
/// </summary>
/// <param name="Costs"></param>
public record CostBucket(IEnumerable<ICost> Costs) : IPayCosts
{
    public IEnumerable<ICost> GetCosts() => Costs;
}

/// <summary>
/// Simple container for payroll-specific costs implementing
/// the IPayrollCostSource interface.
/// </summary>
/// <param name="Costs"></param>
public record PayCostBucket(IEnumerable<IPayCost> Costs) : IPayrollCostSource
{
    public IEnumerable<IPayCost> GetPayCosts() => Costs;
    /// <summary>
    /// The costs are copied into a list, so each call returns a separate snapshot and does not
    /// re-enumerate the source.
    /// </summary>
    public IEnumerable<ICost> GetCosts() => Costs.Cast<ICost>().ToList();
}
