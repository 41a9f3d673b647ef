/*
 * Holds an expense amount for one location id and implements the same IExpenseCost interface as
 * ExpenseCost.
 */
namespace Yummy.Financial;

public class LocationCost : IExpenseCost
{
  public LocationCost(string expense, int locationId, decimal cost)
  {
    Expense = expense;
    LocationId = locationId;
    Cost = cost;
  }

  public string Expense { get; private set; }
  public int LocationId { get; private set; }
  public decimal Cost { get; private set; }

  public override string ToString() => $"{Expense} at {LocationId}: ${Cost}";
}
