/*
 * Holds one period's picking, packing, wage, cost and sales figures, all nullable, and derives
 * percentages, per-kilo values and margin from them. The arithmetic uses nullable operators, so a
 * derived value is null whenever an input it needs is null. Ratios over picked kilograms also
 * return null unless picked kilograms is above zero, which avoids dividing by zero.
 */
namespace Yummy.Financial;

public class ProductionData
{
  public ProductionData(
    DateTime periodStart, double? pickedKgs, double? pickedRubbishKgs, int? soldPunnets, int? soldTrays,
    double? packedKgsPremium, double? packedKgsBGrade, double? packedKgsSeconds, double? packShedWasteKgs,
    decimal? wagesPicking, decimal? wagesPacking, decimal? wagesTotal, decimal? packagingCost, decimal? productionCost,
    decimal? salesGross, decimal? salesPremium, decimal? salesBGrade, decimal? salesSeconds,
    decimal? freight, decimal? royalties, decimal? otherSalesCharges, decimal? salesNet,
    decimal? salesEstimated, decimal? rent)
  {
    PeriodStart = periodStart;
    PickedKgs = pickedKgs;
    PickedRubbishKgs = pickedRubbishKgs;
    SoldPunnets = soldPunnets;
    SoldTrays = soldTrays;
    PackedKgsPremium = packedKgsPremium;
    PackedKgsBGrade = packedKgsBGrade;
    PackedKgsSeconds = packedKgsSeconds;
    PackShedWasteKgs = packShedWasteKgs;
    WagesPicking = wagesPicking;
    WagesPacking = wagesPacking;
    WagesTotal = wagesTotal;
    PackagingCost = packagingCost;
    ProductionCost = productionCost;
    SalesGross = salesGross;
    SalesPremium = salesPremium;
    SalesBGrade = salesBGrade;
    SalesSeconds = salesSeconds;
    Freight = freight;
    Royalties = royalties;
    OtherSalesCharges = otherSalesCharges;
    SalesNet = salesNet;
    SalesEstimated = salesEstimated;
    Rent = rent;
  }

  public DateTime PeriodStart { get; private set; }
  public double? PickedKgs { get; private set; }
  /// <summary>
  /// For example 2500 kilograms becomes 2.5; null stays null.
  /// </summary>
  public double? PickedTonnes => PickedKgs / 1000;
  public double? PickedRubbishKgs { get; private set; }
  /// <summary>
  /// The percent properties return fractions, not percentages: 50 rubbish out of 1000 picked gives
  /// 0.05.
  /// </summary>
  public double? PickedRubbishPercent => PickedKgs > 0 && PickedRubbishKgs != null ? PickedRubbishKgs / PickedKgs : null;
  public int? SoldPunnets { get; private set; }
  public int? SoldTrays { get; private set; }

  public double? PackedKgsPremium { get; private set; }
  public double? PackedKgsBGrade { get; private set; }
  public double? PackedKgsSeconds { get; private set; }
  public double? PackedPercentPremium => PickedKgs > 0 && PackedKgsPremium != null ? PackedKgsPremium / PickedKgs : null;
  public double? PackedPercentBGrade => PickedKgs > 0 && PackedKgsBGrade != null ? PackedKgsBGrade / PickedKgs : null;
  public double? PackedPercentSeconds => PickedKgs > 0 && PackedKgsSeconds != null ? PackedKgsSeconds / PickedKgs : null;
  public double? PackShedWasteKgs { get; private set; }
  public double? PackShedWastePercent => PickedKgs > 0 && PackShedWasteKgs != null ? PackShedWasteKgs / PickedKgs : null;
  /// <summary>
  /// If either waste figure is null the total is null, which also makes WastePercent null.
  /// </summary>
  public double? WasteKgs => PickedRubbishKgs + PackShedWasteKgs;
  public double? WastePercent => PickedKgs > 0 && WasteKgs != null ? WasteKgs / PickedKgs : null;

  public decimal? WagesPicking { get; private set; }
  public decimal? WagesPacking { get; private set; }
  /// <summary>
  /// The other wages are whatever the total leaves after picking and packing: 10000 − 4000 − 3000 =
  /// 3000, or null if any of the three is null.
  /// </summary>
  public decimal? WagesOther => WagesTotal - WagesPicking - WagesPacking;
  public decimal? WagesTotal { get; private set; }

  public decimal? PackagingCost { get; private set; }
  public decimal? ProductionCost { get; private set; }

  public decimal? SalesGross { get; private set; }
  public decimal? SalesPremium { get; private set; }
  public decimal? SalesBGrade { get; private set; }
  public decimal? SalesSeconds { get; private set; }
  public decimal? Freight { get; private set; }
  public decimal? Royalties { get; private set; }
  public decimal? OtherSalesCharges { get; private set; }
  public decimal? SalesNet { get; private set; }
  public decimal? SalesEstimated { get; private set; }
  public decimal? Rent { get; private set; }

  /// <summary>
  /// A null PickedKgs fails the &gt; 0 test, so the result is null and the ?? 0 fallback is never
  /// used; for example a cost of 5000 over 2000 kilograms gives 2.50.
  /// </summary>
  public decimal? CostPerKilo => PickedKgs > 0 ? ProductionCost != null ? ((decimal)ProductionCost / (decimal)(PickedKgs??0)) : null : null;
  public decimal? ReturnPerKilo => PickedKgs > 0 ? SalesEstimated != null ? ((decimal)SalesEstimated / (decimal)(PickedKgs??0)) : null : null;
  /// <summary>
  /// The profit is null if either per-kilo figure is null.
  /// </summary>
  public decimal? ProfitPerKilo => ReturnPerKilo - CostPerKilo;
  /// <summary>
  /// A missing rent counts as zero and is added as income, but a null estimated sales or production
  /// cost makes the whole result null; for example 20000 − 15000 + 1000 = 6000.
  /// </summary>
  public decimal? GrossIncome => SalesEstimated - ProductionCost + (Rent ?? 0);
  /// <summary>
  /// When estimated sales are positive but GrossIncome is null because production cost is missing,
  /// the margin comes out 0 rather than null; for example 6000 / 20000 gives 0.3.
  /// </summary>
  public double? GrossMargin => SalesEstimated > 0 ? (double)((GrossIncome ?? 0) / SalesEstimated.Value) : null;

  /// <summary>
  /// The id comes from a ProductionSummaryWeek's WeekStarting, not from this object's PeriodStart.
  /// </summary>
  public static string GenerateId(ProductionSummaryWeek p) => p.WeekStarting.ToString("yyyy-MM-dd");
}
