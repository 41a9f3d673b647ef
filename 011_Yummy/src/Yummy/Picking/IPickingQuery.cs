/*
 * Async read contract for picking data: daily pick rates by date, division and location or over a
 * period, pay-by options, picker times, weigh-in stats for a day or period, and tray history.
 */
namespace Yummy.Picking
{
  public interface IPickingQuery
  {
    Task<IEnumerable<DailyPickRate>> GetPickRateAsync(DateTime date, string divisionCode, int locationId);
    Task<IEnumerable<DailyPickRate>> GetPickRatesForPeriodAsync(DateTime startDate, DateTime endDate);

    /// <summary>
    /// Returns unnamed tuples rather than a named type, each pairing a pay-by Id and Description
    /// with an ActivityId and Activity name.
    /// </summary>
    Task<IEnumerable<(int Id, string Description, int ActivityId, string Activity)>> GetPayBysAsync();

    Task<IEnumerable<PickerTime>> GetPickerTimesAsync(DateTime pickDate);

    Task<IEnumerable<PickingWeighInStats>> GetWeighInStatsAsync(DateTime pickDate);

    Task<IEnumerable<PickingWeighInStats>> GetWeighInStatsPeriodAsync(DateTime startDate, DateTime endDate);
    /// <summary>
    /// limit defaults to 1, so callers that omit it pass 1.
    /// </summary>
    Task<IEnumerable<TrayHistory>> GetPickingTrayHistory(int trayNumber, int limit = 1);
  }
}
