namespace Yummy.App;

/// <summary>
/// Key-based cache store; each id addresses one value or one list of values.
/// </summary>
public interface ICacheStore
{
	Task<T> GetAsync<T>(string id);
	Task<IEnumerable<T>> GetManyAsync<T>(string key);
	Task SetAsync<T>(string id, T value);
	/// <summary>
	/// Stores a whole list under one id, to be read back with GetManyAsync.
	/// </summary>
	Task SetManyAsync<T>(string id, IEnumerable<T> list);

	Task ClearAsync<T>(string id);

	Task<bool> Exists(string id);

	/// <summary>
	/// Check to see if a bunch of keys exist in cache, allow for efficient lookups on large lists of keys
	/// </summary>
	/// <returns>exist = true if all were found, list of missing keys</returns>
	Task<(bool exist, IEnumerable<string> missing)> Exists(IEnumerable<string> ids);
}
