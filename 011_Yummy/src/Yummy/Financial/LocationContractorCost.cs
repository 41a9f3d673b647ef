/*
 * Holds an expense amount tied to both a location id and a contractor id; ToString shows the raw
 * ids, not names.
 */
namespace Yummy.Financial;

public class LocationContractorCost
{
  public LocationContractorCost(string expense, int locationId, int contractorId, decimal cost)
  {
    Expense = expense;
    LocationId = locationId;
    ContractorId = contractorId;
    Cost = cost;
  }

  public string Expense { get; private set; }
  public int LocationId { get; private set; }
  public int ContractorId { get; private set; }
  public decimal Cost { get; private set; }

  public override string ToString()
    => $"{Expense} at {LocationId} for {ContractorId}: ${Cost}";
}
