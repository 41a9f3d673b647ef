/*
 * Extends IPayCosts with a call that yields the individual IPayCost entries.
 */
namespace Yummy.Payroll;

public interface IPayrollCostSource : IPayCosts
{
    IEnumerable<IPayCost> GetPayCosts();
}
