namespace Yummy.App.Cache;

/// <summary>
/// Simple cache of one type that can be read in full, cleared or merged into.
/// </summary>
public interface IBasicCache<T> : IBasicCache
{
	Task<IEnumerable<T>> GetAllAsync();
	Task ClearAllAsync();
	Task MergeAsync(IEnumerable<T> records);
}

/// <summary>
/// Any basic cache, whatever it holds.
/// </summary>
public interface IBasicCache
{
}
