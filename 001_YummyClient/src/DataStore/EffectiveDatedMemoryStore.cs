/*
 * Keeps effective-dated versions in a concurrent dictionary by key and answers since and period
 * reads through YummyEffectiveDateUtil, handing it the effective date, group and expiry selectors
 * so it can tell which versions were active. LoadAll replaces the contents with the versions
 * active from the start of WindowStart's day; Merge, AddOrUpdate and the deletes then change
 * single keys with no date filtering. Reads work on a copy of the values.
 */
using System.Collections.Concurrent;
using Yummy.Types;

namespace Yummy.Client.DataStore;

/// <summary>
/// The memory store of effective-dated records (blocks, block rows, block cells): a version ends
/// at its own expiry or at the next version of the same group, and the store keeps the versions
/// active from WindowStart (now minus the keep window) on.
/// </summary>
public class EffectiveDatedMemoryStore<T, PK> : IRegularMemoryStore<T, PK> where T : class where PK : IEquatable<PK>
{
    private readonly ConcurrentDictionary<PK, T> things = new();
    private readonly Func<T, PK> keySelector;
    private readonly Func<T, DateTime> effectiveDate;
    /// <summary>
    /// Versions with equal group values count as successive versions of one record, so this value
    /// decides where a version stops being active.
    /// </summary>
    private readonly Func<T, IComparable> group;
    private readonly Func<T, DateTime?> expiryDate;
    private readonly TimeSpan keepWindow;

    public EffectiveDatedMemoryStore(Func<T, PK> keySelector, Func<T, DateTime> effectiveDate, Func<T, IComparable> group, Func<T, DateTime?> expiryDate, TimeSpan keepWindow)
    {
        this.keySelector = keySelector;
        this.effectiveDate = effectiveDate;
        this.group = group;
        this.expiryDate = expiryDate;
        this.keepWindow = keepWindow;
    }

    public DateTimeOffset WindowStart => DateTimeOffset.Now - keepWindow;
    public int Count => things.Count;
    public bool Initialized { get; private set; }

    public T Get(PK key) => things.TryGetValue(key, out var thing) ? thing : null!;

    public IEnumerable<T> GetAll() => things.Values.ToArray();

    /// <summary>
    /// Only the calendar date of since is used, taken from its own clock time without converting
    /// offsets; employeeId is not used by either read.
    /// </summary>
    public IEnumerable<T> GetSince(DateTimeOffset since, int? employeeId = null)
        => YummyEffectiveDateUtil.FindItemsActiveSince(GetAll(), since.DateTime.Date, effectiveDate, group, expiryDate).ToArray();

    public IEnumerable<T> GetPeriod(DateTimeOffset start, DateTimeOffset end, int? employeeId = null)
        => YummyEffectiveDateUtil.FindItemsActiveDuringPeriod(GetAll(), start.DateTime.Date, end.DateTime.Date, effectiveDate, group, expiryDate).ToArray();

    /// <summary>
    /// Replaces the contents with the versions active since WindowStart.
    /// </summary>
    public bool LoadAll(IEnumerable<T> allThings)
    {
        things.Clear();
        // A keep window of 30 days at 14:00 gives WindowStart 30 days back at 14:00, and the
        // filter compares from midnight of that day, so versions active at any point on it are
        // kept.
        foreach (var thing in YummyEffectiveDateUtil.FindItemsActiveSince(allThings, WindowStart.DateTime.Date, effectiveDate, group, expiryDate))
        {
            things[keySelector(thing)] = thing;
        }
        Initialized = true;
        return true;
    }

    public void Merge(IEnumerable<T> incoming)
    {
        foreach (var thing in incoming)
        {
            things[keySelector(thing)] = thing;
        }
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

    public bool Delete(PK thingId) => things.TryRemove(thingId, out _);

    public void Delete(IEnumerable<PK> deletePKs)
    {
        foreach (var pk in deletePKs)
        {
            things.TryRemove(pk, out _);
        }
    }
}
