/*
 * Pairs an expense label with a cost. FromPayStats totals payslip wage items per earnings column,
 * and Combine merges basic costs that share a label.
 */
namespace Yummy.Financial;

using System.Collections.Generic;
using Yummy.Payroll;

public class ExpenseCost : IExpenseCost
{
  public ExpenseCost(string expense, decimal cost)
  {
    Expense = expense;
    Cost = cost;
  }

  public string Expense { get; private set; }
  public decimal Cost { get; private set; }

  public override string ToString() => $"{Expense}: ${Cost}";

  public static IEnumerable<ExpenseCost> FromPayStats(IEnumerable<EmployeePayStat> paystats)
  {
    // Only pay items with a type id below 100 are counted as wages.
    var wageitems = paystats.SelectMany(p => p.PayItems).Where(a => a.PayslipItemTypeId < 100).ToList();

    // Each column sums its matching items on its own, so an item matching two columns counts in
    // both; results run from highest cost down, with ties ordered by label.
    return EmployeePayEarningGrouping.BuildColumns(wageitems)
      .Select(column => new ExpenseCost(
        column.Label,
        wageitems.Where(column.Matches).Sum(a => a.Amount)))
      .OrderByDescending(a => a.Cost)
      .ThenBy(a => a.Expense)
      .ToArray();
  }

  /// <summary>
  /// Costs with the same label are summed into one entry; the result is ordered by cost descending,
  /// and ties keep no set order.
  /// </summary>
  public static IEnumerable<ExpenseCost> Combine(IEnumerable<BasicCost> basicCosts)
    => basicCosts.GroupBy(c => c.Label)
      .Select(g => new ExpenseCost(g.Key, g.Sum(a => a.Cost)))
    .ToArray()
    .OrderByDescending(a => a.Cost);
}
