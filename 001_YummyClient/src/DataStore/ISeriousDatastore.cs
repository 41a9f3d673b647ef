/*
 * Mergeable datastore read by time, either since a moment or within a period, optionally for one
 * employee, with a keep window.
 */
namespace Yummy.Client.DataStore
{
  public interface ISeriousDatastore<T>: IMergeableDatastore<T>
  {
    Task<IEnumerable<T>> GetSinceAsync(DateTimeOffset since, int? employeeId = null);
    Task<IEnumerable<T>> GetPeriodAsync(DateTimeOffset start, DateTimeOffset end, int? employeeId = null);
    Task<bool> ClearOldAsync();
    Task<DateTime?> GetBeginning();
    	TimeSpan KeepWindow { get; }
	}
}
