/*
 * Keeps records of one kind in a concurrent dictionary keyed by the selector. LoadAll swaps in a
 * full set and marks the store initialised, while AddOrUpdate and Delete change one entry each.
 */
using System.Collections.Concurrent;

namespace Yummy.Client.DataStore;

/// <summary>
/// A memory store of one record kind, keyed by the given key selector; a repeated key replaces
/// the earlier entry.
/// </summary>
public class BasicMemoryStore<T, PK> : IMemoryStore<T, PK> where T : class where PK : IEquatable<PK>
{
    private readonly ConcurrentDictionary<PK, T> things = new();
    private readonly Func<T, PK> keySelector;

    public BasicMemoryStore(Func<T, PK> keySelector)
    {
        this.keySelector = keySelector;
    }

    public int Count => things.Count;
    public bool Initialized { get; private set; }

    /// <summary>
    /// A missing key gives null even though T is non-nullable.
    /// </summary>
    public T Get(PK key) => things.TryGetValue(key, out var thing) ? thing : null!;

    /// <summary>
    /// ToArray takes a snapshot, so callers can enumerate while other threads change the
    /// dictionary.
    /// </summary>
    public IEnumerable<T> GetAll() => things.Values.ToArray();

    public bool LoadAll(IEnumerable<T> allThings)
    {
        things.Clear();
        foreach (var thing in allThings)
        {
            // When keys repeat within allThings, the last record with that key wins.
            things[keySelector(thing)] = thing;
        }
        Initialized = true;
        return true;
    }

    public bool AddOrUpdate(T thing)
    {
        things[keySelector(thing)] = thing;
        return true;
    }

    public bool Clear()
    {
        things.Clear();
        return true;
    }

    public bool Delete(T thing) => Delete(keySelector(thing));

    /// <summary>
    /// Gives false when no entry had that key.
    /// </summary>
    public bool Delete(PK thingId) => things.TryRemove(thingId, out _);
}
