/*
 * Weather contracts: station lookups, historical records by hour, day, week, month or season, and
 * a local variant that adds memory store setup, reset and sync status.
 */
using Yummy.Sync;
using Yummy.Types;

namespace Yummy.Weather
{
  public interface IWeatherStationQuery
  {
    Task<IEnumerable<WeatherStation>> GetAllAsync();
    /// <summary>
    /// Returns a collection even though it takes one station id.
    /// </summary>
    Task<IEnumerable<WeatherStation>> GetStationAsync(int stationId);
  }

  /// <summary>
  /// Access to Historical weather data in the system.
  /// </summary>
  public interface IWeatherQuery
  {
    Task<IEnumerable<WeatherRecord>> GetAllAsync();
    Task<IEnumerable<WeatherRecord>> GetAllAfterAsync(DateTime date);
    Task<IEnumerable<WeatherRecord>> GetHourAsync(DateTime day, int hour);
    Task<IEnumerable<WeatherRecord>> GetDayAsync(DateTime day);
    /// <summary>
    /// Week comes before year here, while GetMonthAsync takes year first; swapping them still
    /// compiles since all are ints.
    /// </summary>
    Task<IEnumerable<WeatherRecord>> GetWeekAsync(int week, int year);
    Task<IEnumerable<WeatherRecord>> GetMonthAsync(int year, int month);
    Task<IEnumerable<WeatherRecord>> GetSeasonAsync(int seasonYear);
  }

  public interface IWeatherLocalQuery : IWeatherQuery
  {
    Task<ResultMessage> ClearMemoryStore();
    Task<ResultMessage> InitMemoryStore();
    Task<ResultMessage> HardReset();

    SyncerStatus SyncroStatus { get; }

    IObservable<SyncerStatus> SyncStatusChanged { get; }
  }
}
