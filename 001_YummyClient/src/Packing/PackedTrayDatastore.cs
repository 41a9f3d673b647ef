/*
 * Stores packed trays as SqliteDataStore records keyed by PackingTrayId, and keeps their sync time
 * and version in a separate sync entry, reached through a fresh ClientDataStoreContext on the same
 * file for each call. Writes go through run, which logs any exception and turns it into false, so
 * callers get a boolean rather than a throw. Reads load every record and filter in memory by
 * packing time and, optionally, employee. ClearOldAsync keeps only the trays inside the keep
 * window.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Yummy.Client.DataStore;
using Yummy.Logging;
using Yummy.Packing;
using Yummy.Types;

namespace Yummy.Client.Packing;

/// <summary>
/// The packed trays of the keep window, kept as records of the farm database (through
/// SqliteDataStore) keyed by their tray id, with their sync time and version under the
/// "packedtray" entry.
/// </summary>
public class PackedTrayDatastore(string fullPath, ILoggerFacade logger, TimeSpan keepWindow) : ISeriousDatastore<PackedTray>
{
    /// <summary>
    /// Names the sync row this store owns; all the sync time and version methods use it, so
    /// changing it loses the stored sync state.
    /// </summary>
    private const string syncEntryName = "packedtray";
    private readonly SqliteDataStore store = new(fullPath, logger);

    public TimeSpan KeepWindow => keepWindow;

    public Task<IEnumerable<PackedTray>> GetAllAsync() => store.GetRecordsAsync<PackedTray>();

    public Task<bool> InsertManyAsync(IEnumerable<PackedTray> things)
        => run(() => store.InsertManyAsync(things, a => a.PackingTrayId, a => null));

    public Task<bool> ClearAsync() => run(() => store.DeleteRecordsAsync<PackedTray>());

    public Task<bool> RemoveAsync(PackedTray thing) => run(() => store.DeleteAsync<PackedTray>(thing.PackingTrayId));

    public Task<bool> UpdateAsync(PackedTray thing) => run(() => store.UpdateAsync(thing, thing.PackingTrayId));

    public Task<bool> MergeAsync(IEnumerable<PackedTray> things) => run(() => store.MergeAsync(things, a => a.PackingTrayId));

    public async Task<IEnumerable<PackedTray>> GetSinceAsync(DateTimeOffset since, int? employeeId = null)
        => await GetPeriodAsync(since, DateTimeOffset.Now, employeeId);

    /// <summary>
    /// Both ends are inclusive, compared as local times as the timesheet store does.
    /// </summary>
    public async Task<IEnumerable<PackedTray>> GetPeriodAsync(DateTimeOffset start, DateTimeOffset end, int? employeeId = null)
    {
        var all = await store.GetRecordsAsync<PackedTray>();
        // DateTime takes each bound's clock time without converting it, so the bounds and PackedAt
        // must share a time zone. A null employeeId keeps the trays of every employee.
        return all.Where(a => a.PackedAt >= start.DateTime && a.PackedAt <= end.DateTime)
            .Where(a => employeeId == null || a.EmployeeId == employeeId)
            .ToList();
    }

    /// <summary>
    /// Removes the trays packed before the keep window.
    /// </summary>
    public async Task<bool> ClearOldAsync()
    {
        // Example: with a 14-day window at 10:00 on the 20th, trays packed before 10:00 on the 6th
        // are dropped.
        var windowStart = DateTime.Now - keepWindow;
        var all = await store.GetRecordsAsync<PackedTray>();
        // Rewrites the table with only the kept trays rather than deleting them one by one; a
        // failure inside is logged and returned as false.
        return await run(() => store.ReplaceAllAsync(all.Where(a => a.PackedAt >= windowStart).ToArray()));
    }

    public async Task<DateTime?> GetBeginning()
    {
        var all = (await store.GetRecordsAsync<PackedTray>()).ToList();
        // An empty store gives null, since Min throws on an empty sequence.
        return all.Count == 0 ? null : all.Min(a => a.PackedAt);
    }

    public async Task<DateTimeOffset?> GetSyncTimeAsync()
    {
        using var db = new ClientDataStoreContext(fullPath);
        var result = await DbSyncHelper.GetSyncTimeAsync(db, syncEntryName);
        // A failed lookup is reported as null, the same as having no entry.
        return result.Success ? result.Result : null;
    }

    public async Task SetSyncTimeAsync(DateTimeOffset time)
    {
        using var db = new ClientDataStoreContext(fullPath);
        await DbSyncHelper.SetSyncTimeAsync(db, time, syncEntryName);
    }

    public async Task<long?> GetSyncVersionAsync()
    {
        using var db = new ClientDataStoreContext(fullPath);
        var result = await DbSyncHelper.GetSyncVersionAsync(db, syncEntryName);
        return result.Success ? result.Result : null;
    }

    public async Task SetSyncVersionAsync(DateTimeOffset time, long version)
    {
        using var db = new ClientDataStoreContext(fullPath);
        await DbSyncHelper.SetSyncVersionAsync(db, time, version, syncEntryName);
    }

    public async Task<ResultMessage> ClearSyncInfo()
    {
        using var db = new ClientDataStoreContext(fullPath);
        return await DbSyncHelper.ClearSyncInfo(db, syncEntryName);
    }

    /// <summary>
    /// Wraps every write: any exception is logged and returned as false, so none reaches the
    /// caller.
    /// </summary>
    private async Task<bool> run(Func<Task> change)
    {
        try
        {
            await change();
            return true;
        }
        catch (Exception ex)
        {
            logger.Error(ex);
            return false;
        }
    }
}
