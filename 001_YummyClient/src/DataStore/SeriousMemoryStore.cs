/*
 * Holds the records of a moving time window in a concurrent dictionary by guid and filters them by
 * time and, optionally, employee on each read. LoadAll clears and then goes through Merge, so both
 * skip records older than WindowStart, while AddOrUpdate stores a record whatever its time.
 */
using System.Collections.Concurrent;

namespace Yummy.Client.DataStore;

/// <summary>
/// The records of the keep window in memory, keyed by their guid; each record belongs to a time
/// and, where it has one, an employee. Loading or merging leaves out records older than WindowStart.
/// </summary>
public class SeriousMemoryStore<T>(Func<T, Guid> key, Func<T, DateTimeOffset> time, Func<T, int?> employee, TimeSpan keepWindow) : ISeriousMemoryStore<T, Guid> where T : class
{
    private readonly ConcurrentDictionary<Guid, T> things = new();

    public DateTimeOffset WindowStart => DateTimeOffset.Now - keepWindow;
    public int Count => things.Count;
    public bool Initialized { get; private set; }

    public T Get(Guid id) => things.TryGetValue(id, out var thing) ? thing : null!;

    public IEnumerable<T> GetAll() => things.Values.ToArray();

    public IEnumerable<T> GetSince(DateTimeOffset since, int? employeeId = null)
        => things.Values.Where(a => time(a) >= since && (employeeId == null || employee(a) == employeeId)).ToArray();

    /// <summary>
    /// Start is inclusive and end exclusive, so back-to-back periods never return the same record
    /// twice.
    /// </summary>
    public IEnumerable<T> GetPeriod(DateTimeOffset start, DateTimeOffset end, int? employeeId = null)
        => things.Values.Where(a => time(a) >= start && time(a) < end && (employeeId == null || employee(a) == employeeId)).ToArray();

    public bool LoadAll(IEnumerable<T> allThings)
    {
        things.Clear();
        Merge(allThings);
        Initialized = true;
        return true;
    }

    public void Merge(IEnumerable<T> incoming)
    {
        // WindowStart moves with the clock, so it is read once and every incoming record is
        // compared with the same instant.
        var windowStart = WindowStart;
        foreach (var thing in incoming.Where(a => time(a) >= windowStart))
        {
            things[key(thing)] = thing;
        }
    }

    public bool AddOrUpdate(T thing)
    {
        things[key(thing)] = thing;
        return true;
    }

    public bool Clear()
    {
        things.Clear();
        return true;
    }

    public bool Delete(T thing) => Delete(key(thing));

    public bool Delete(Guid id) => things.TryRemove(id, out _);
}
