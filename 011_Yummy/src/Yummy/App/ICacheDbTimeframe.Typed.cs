namespace Yummy.App;

public interface ICacheDbTimeframe<T> : ICacheDbTimeframe
	where T : class
{
	/// <summary>
	/// This could be used with upload codumit or cwp records
	/// </summary>
	Task AddOrUpdateAsync(T record);

	/// <summary>
	/// Removes a single record; the overload below removes several in one call.
	/// </summary>
	Task DeleteAsync(T record);

	Task DeleteAsync(IEnumerable<T> records);

	/// <summary>
	/// Returns the records whose time, as read by TimeSelector, falls between start and end.
	/// </summary>
	Task<IEnumerable<T>> GetPeriodAsync(DateTime start, DateTime end);


	/// <summary>
	/// Used to merge snapshots and changes
	/// </summary>
	Task MergeAsync(IEnumerable<T> records);

	/// <summary>
	/// If all is well, IsHealthy returns true, InvalidPeriods is empty and there are no records in the cache that are older than the current retention date
	/// If there are gaps, IsHealthy returns false and InvalidPeriods contains the gaps, and there are no records in the cache that are older than the current retention date
	/// </summary>
	Task<(bool IsHealthy, IEnumerable<(DateTime Start, DateTime End)> InvalidPeriods)> PerformIntegrityCheck();

	/// <summary>
	/// The function used to extract the timestamp from the record
	/// </summary>
	Func<T, DateTime> TimeSelector { get; }


}

public interface ICacheDbTimeframe<T, PK> : ICacheDbTimeframe<T>
	where T : class
	where PK : IEquatable<PK>
{

	/// <summary>
	/// Deletes by primary key, so callers need not load the records before removing them.
	/// </summary>
	Task DeleteAsync(IEnumerable<PK> pks);

	Task DeleteFromIndexAsync(IEnumerable<string> indexKeys);

	/// <summary>
	/// Looks up one record by an index key rather than by its primary key.
	/// </summary>
	Task<T> FindAsync(string indexkey);

	Task<T> GetAsync(PK id);

}
