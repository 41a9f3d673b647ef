/*
 * Holds timesheet clock records in a concurrent dictionary keyed by TimeSheetId, with a window
 * that ends now and reaches back keepWindow. LoadAll clears the contents, merges the given records
 * and marks the store initialized. Merge keeps only records inside the window, while AddOrUpdate
 * stores any record whatever its age.
 */
using System.Collections.Concurrent;
using Yummy.Work;

namespace Yummy.Client.DataStore;

/// <summary>
/// The raw clock records of the keep window in memory, keyed by their TimeSheetId as the timesheet
/// store keys them. As SeriousMemoryStore: loading or merging leaves out records older than
/// WindowStart.
/// </summary>
public class TimesheetMemoryStore(TimeSpan keepWindow) : ISeriousMemoryStore<RawTimesheetRecord, int>
{
    private readonly ConcurrentDictionary<int, RawTimesheetRecord> things = new();

    /// <summary>
    /// Recomputed on every read, so the window slides forward; records already held are not removed
    /// as they age past it.
    /// </summary>
    public DateTimeOffset WindowStart => DateTimeOffset.Now - keepWindow;
    public int Count => things.Count;
    public bool Initialized { get; private set; }

    /// <summary>
    /// Gives null for an unknown id despite the non-null return type.
    /// </summary>
    public RawTimesheetRecord Get(int id) => things.TryGetValue(id, out var thing) ? thing : null!;

    public IEnumerable<RawTimesheetRecord> GetAll() => things.Values.ToArray();

    public IEnumerable<RawTimesheetRecord> GetSince(DateTimeOffset since, int? employeeId = null)
        => things.Values.Where(a => a.Timestamp >= since && (employeeId == null || a.EmployeeId == employeeId)).ToArray();

    public IEnumerable<RawTimesheetRecord> GetPeriod(DateTimeOffset start, DateTimeOffset end, int? employeeId = null)
        => things.Values.Where(a => a.Timestamp >= start && a.Timestamp < end && (employeeId == null || a.EmployeeId == employeeId)).ToArray();

    public bool LoadAll(IEnumerable<RawTimesheetRecord> allThings)
    {
        things.Clear();
        Merge(allThings);
        Initialized = true;
        return true;
    }

    public void Merge(IEnumerable<RawTimesheetRecord> incoming)
    {
        // Captured once so every record in one merge is judged against the same cutoff.
        var windowStart = WindowStart;
        foreach (var thing in incoming.Where(a => a.Timestamp >= windowStart))
        {
            // The indexer overwrites, so for duplicate ids the last record in the input wins.
            things[thing.TimeSheetId] = thing;
        }
    }

    public bool AddOrUpdate(RawTimesheetRecord thing)
    {
        things[thing.TimeSheetId] = thing;
        return true;
    }

    public bool Clear()
    {
        things.Clear();
        return true;
    }

    public bool Delete(RawTimesheetRecord thing) => Delete(thing.TimeSheetId);

    public bool Delete(int id) => things.TryRemove(id, out _);
}
