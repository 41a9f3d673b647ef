/*
 * Mergeable memory store with a window start and time-based reads, since a moment or over a
 * period, optionally for one employee.
 */
namespace Yummy.Client.DataStore
{
	public interface ISeriousMemoryStore<T, PK> : IMergeableMemoryStore<T, PK>
		where T : class where PK : IEquatable<PK>
	{
		DateTimeOffset WindowStart { get; }
		IEnumerable<T> GetSince(DateTimeOffset since, int? employeeId = null);
		IEnumerable<T> GetPeriod(DateTimeOffset start, DateTimeOffset end, int? employeeId = null);
	}
}
