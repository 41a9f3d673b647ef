/*
 * Keeps employee summaries in a concurrent dictionary keyed by EmployeeId. LoadAll replaces the
 * whole set and marks the store initialised, while both Merge overloads and AddOrUpdate overwrite
 * entries in place, so a later record for the same id wins.
 */
using System.Collections.Concurrent;
using Yummy.Employees;
using Yummy.Sync;

namespace Yummy.Client.DataStore;

/// <summary>
/// Every employee summary in memory, keyed by employee id; change-tracking records are applied as
/// the data store applies them ('D' removes, anything else stores).
/// </summary>
public class EmployeeMemoryStore : IChangeTrackingMergeableMemoryStore<EmployeeSummary, int>
{
    private readonly ConcurrentDictionary<int, EmployeeSummary> things = new();

    public int Count => things.Count;
    public bool Initialized { get; private set; }

    /// <summary>
    /// A missing id yields null despite the non-nullable return type, so callers must check for it.
    /// </summary>
    public EmployeeSummary Get(int key) => things.TryGetValue(key, out var thing) ? thing : null!;

    /// <summary>
    /// ToArray takes a snapshot, so callers can enumerate it while other threads change the
    /// dictionary.
    /// </summary>
    public IEnumerable<EmployeeSummary> GetAll() => things.Values.ToArray();

    public bool LoadAll(IEnumerable<EmployeeSummary> allThings)
    {
        things.Clear();
        Merge(allThings);
        // Set only after the merge finishes, so a merge that throws leaves the store reported as
        // not initialised.
        Initialized = true;
        return true;
    }

    public void Merge(IEnumerable<EmployeeSummary> incoming)
    {
        foreach (var thing in incoming)
        {
            things[thing.EmployeeId] = thing;
        }
    }

    public void Merge(IEnumerable<ChangeTrackingRecord<EmployeeSummary>> trackingRecord)
    {
        foreach (var record in trackingRecord)
        {
            if (record.Operation == 'D') { things.TryRemove(record.Value.EmployeeId, out _); }
            else { things[record.Value.EmployeeId] = record.Value; }
        }
    }

    public bool AddOrUpdate(EmployeeSummary thing)
    {
        things[thing.EmployeeId] = thing;
        return true;
    }

    public bool Clear()
    {
        things.Clear();
        return true;
    }

    public bool Delete(EmployeeSummary thing) => Delete(thing.EmployeeId);

    public bool Delete(int thingId) => things.TryRemove(thingId, out _);
}
