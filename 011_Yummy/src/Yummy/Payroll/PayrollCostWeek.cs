/*
 * Pairs a week with its array of expense costs, both fixed at construction with no public setters.
 */
using Yummy.Financial;
using Yummy.Types;

namespace Yummy.Payroll;

public class PayrollCostWeek
{
    public PayrollCostWeek(YummyWeek week, ExpenseCost[] costs)
    {
        Week = week;
        Costs = costs;
    }

    public YummyWeek Week { get; private set; }
    public ExpenseCost[] Costs { get; private set; }
}
