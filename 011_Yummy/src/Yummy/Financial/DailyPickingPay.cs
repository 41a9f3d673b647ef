/*
 * Records one day's picking pay: kilograms picked, the calculated rate, an optional override and
 * the rate applied. Cost and Approved are derived from these values. The static helpers compute an
 * hourly cost and a per-kilo rate.
 */
namespace Yummy.Financial;

public class DailyPickingPay
{
  public DailyPickingPay(DateTime workDate, double kgsPicked, decimal payPerKgCalculated, decimal? payPerKgOverride, decimal payPerKg, int season)
  {
    WorkDate = workDate;
    KgsPicked = kgsPicked;
    PayPerKgCalculated = payPerKgCalculated;
    PayPerKgOverride = payPerKgOverride;
    PayPerKg = payPerKg;
    Season = season;
  }

  private DailyPickingPay() { }

  public DateTime WorkDate { get; private set; }
  public double KgsPicked { get; private set; }
  public decimal PayPerKgCalculated { get; private set; }
  public decimal? PayPerKgOverride { get; private set; }
  public decimal PayPerKg { get; private set; }
  public int Season { get; private set; }
  public decimal Cost => (decimal)KgsPicked * PayPerKg;
  /// <summary>
  /// Approved depends only on whether an override rate exists, not on which rate ended up in
  /// PayPerKg.
  /// </summary>
  public bool Approved => PayPerKgOverride != null;

  /// <summary>
  /// The id is built from the work date alone, so two records on the same day share an id.
  /// </summary>
  public static string GenerateId(DailyPickingPay dpp) => dpp.WorkDate.ToString("yyyy-MM-dd");

  public static decimal CalculateHourlyCost(double hoursPicking, decimal casualRate) => (decimal)hoursPicking * casualRate;

  public static decimal CalculateDailyRate(double hoursPicking, decimal kgsPicked, decimal piecemealRate, decimal pickingBonus)
  {
    if (kgsPicked == decimal.Zero)
    {
      return decimal.Zero;
    }

    // Hours times rate is spread over the kilograms, then the bonus is subtracted; for example 8 ×
    // 25 / 100 = 2.00, and 2.00 − 0.50 = 1.50.
    return ((decimal)hoursPicking * piecemealRate / kgsPicked) - pickingBonus;
  }
}
