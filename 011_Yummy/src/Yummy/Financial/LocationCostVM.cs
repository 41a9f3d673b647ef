/*
 * Produces display rows of wage cost for each earnings column and location, giving every location
 * a readable label. Only pay items with a type id below 100 are used, as in
 * ExpenseCost.FromPayStats.
 */
namespace Yummy.Financial;

using Yummy.Payroll;

public class LocationCostVM
{
  public LocationCostVM(string expense, int locationId, string locationName, decimal cost)
  {
    Expense = expense;
    LocationId = locationId;
    LocationName = locationName;
    Cost = cost;
  }

  public string Expense { get; private set; }
  public int LocationId { get; private set; }
  public string LocationName { get; private set; }
  public decimal Cost { get; private set; }

  public override string ToString() => $"{Expense} at {LocationName}: ${Cost}";

  public static IEnumerable<LocationCostVM> FromPayStats(IEnumerable<EmployeePayStat> paystats)
  {
    var wageitems = paystats.SelectMany(p => p.PayItems)
      .Where(a => a.PayslipItemTypeId < 100)
      .ToList();

    // Within each column, items are grouped by the id and name together, so one id with two
    // different names yields two rows. A null id is stored as -1. Rows are sorted by location
    // label, then by expense.
    return EmployeePayEarningGrouping.BuildColumns(wageitems)
      .SelectMany(column => wageitems.Where(column.Matches)
        .GroupBy(a => new { a.LocationId, a.LocationName })
        .Select(g => new LocationCostVM(
          column.Label,
          g.Key.LocationId ?? -1,
          GetLocationLabel(g.Key.LocationId, g.Key.LocationName),
          g.Sum(a => a.Amount))))
      .OrderBy(a => a.LocationName)
      .ThenBy(a => a.Expense)
      .ToArray();
  }

  /// <summary>
  /// A non-blank name wins. Otherwise a null id gives "No location", and id 7 gives "Location 7".
  /// </summary>
  private static string GetLocationLabel(int? locationId, string locationName) =>
    !string.IsNullOrWhiteSpace(locationName) ? locationName :
      locationId == null ? "No location" : $"Location {locationId.Value}";
}
