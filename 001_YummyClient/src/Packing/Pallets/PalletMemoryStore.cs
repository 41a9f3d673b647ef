/*
 * Keeps pallets in a concurrent dictionary keyed by pallet guid, so one instance can be read and
 * written from several threads. LoadAll and Merge drop pallets packed before WindowStart, which is
 * worked out from the clock on each call, while AddOrUpdate stores a pallet of any age. Every
 * query copies its matches into an array, so later changes do not alter a result already handed
 * out.
 */
using System.Collections.Concurrent;
using Yummy.Packing;

namespace Yummy.Client.DataStore;

/// <summary>
/// The pallets packed within the keep window, in memory, keyed by pallet guid.
/// </summary>
public class PalletMemoryStore(TimeSpan keepWindow) : ISeriousMemoryStore<Pallet, Guid>
{
    private readonly ConcurrentDictionary<Guid, Pallet> things = new();

    /// <summary>
    /// The window start moves with the clock: with a seven-day window read at noon, it is noon
    /// seven days earlier.
    /// </summary>
    public DateTimeOffset WindowStart => DateTimeOffset.Now - keepWindow;
    public int Count => things.Count;
    public bool Initialized { get; private set; }

    /// <summary>
    /// Returns null when no pallet is held under the key.
    /// </summary>
    public Pallet Get(Guid key) => things.TryGetValue(key, out var thing) ? thing : null!;

    public IEnumerable<Pallet> GetAll() => things.Values.ToArray();

    public IEnumerable<Pallet> GetSince(DateTimeOffset since, int? employeeId = null)
        => things.Values.Where(a => a.PackedAt >= since).ToArray();

    public IEnumerable<Pallet> GetPeriod(DateTimeOffset start, DateTimeOffset end, int? employeeId = null)
        => things.Values.Where(a => a.PackedAt >= start && a.PackedAt < end).ToArray();

    /// <summary>
    /// Replaces the contents with the pallets packed since WindowStart.
    /// </summary>
    public bool LoadAll(IEnumerable<Pallet> allThings)
    {
        // Clearing first means a pallet missing from allThings is gone afterwards, which Merge
        // alone would not do.
        things.Clear();
        Merge(allThings);
        Initialized = true;
        return true;
    }

    public void Merge(IEnumerable<Pallet> incoming)
    {
        // Read once, so every pallet of one merge is tested against the same cut-off.
        var windowStart = WindowStart;
        foreach (var thing in incoming.Where(a => a.PackedAt >= windowStart))
        {
            // A pallet with a guid already held replaces it, and the last of duplicates in
            // incoming wins.
            things[thing.PalletGuid] = thing;
        }
    }

    public bool AddOrUpdate(Pallet thing)
    {
        // No window check here, so an older pallet stays until the next LoadAll.
        things[thing.PalletGuid] = thing;
        return true;
    }

    public bool Clear()
    {
        things.Clear();
        return true;
    }

    public bool Delete(Pallet thing) => Delete(thing.PalletGuid);

    public bool Delete(Guid thingId) => things.TryRemove(thingId, out _);
}
