/*
 * Stores one record kind in the Records table as JSON keyed by guid and filters it in memory by
 * time and employee. Every read loads all of the kind's records through GetAllAsync and filters
 * with the time and employee selectors given at construction, so read cost grows with the stored
 * count. Each write goes through run, which turns any exception into a logged false. The sync
 * version is read and written through a fresh ClientDataStoreContext and DbSyncHelper under the
 * type's full name.
 */
using Yummy.Logging;
using Yummy.Types;

namespace Yummy.Client.DataStore;

/// <summary>
/// A time-windowed datastore of one record kind kept as JSON in the Records table (through
/// SqliteDataStore), keyed by the record's guid. Each record belongs to a time and, where it has
/// one, an employee; reads by period or since a time filter on those, and ClearOldAsync drops the
/// records older than the keep window.
/// </summary>
public class SeriousDatastore<T> : ISeriousDatastore<T> where T : class
{
    /// <summary>
    /// Kept to open a new context for each sync version call.
    /// </summary>
    private readonly string fullPath;
    private readonly SqliteDataStore store;
    private readonly ILoggerFacade logger;
    private readonly Func<T, Guid> key;
    private readonly Func<T, DateTimeOffset> time;
    private readonly Func<T, int?> employee;

    public SeriousDatastore(string fullPath, ILoggerFacade logger, TimeSpan keepWindow, Func<T, Guid> key, Func<T, DateTimeOffset> time, Func<T, int?> employee)
    {
        this.fullPath = fullPath;
        this.store = new SqliteDataStore(fullPath, logger);
        this.logger = logger;
        this.key = key;
        this.time = time;
        this.employee = employee;
        KeepWindow = keepWindow;
    }

    public TimeSpan KeepWindow { get; }

    private string entryName => typeof(T).FullName!;

    public Task<IEnumerable<T>> GetAllAsync() => store.GetRecordsAsync<T>();

    /// <summary>
    /// since is inclusive; a null employeeId skips the employee test, and a record whose employee
    /// selector gives null never matches a given id.
    /// </summary>
    public async Task<IEnumerable<T>> GetSinceAsync(DateTimeOffset since, int? employeeId = null)
        => (await GetAllAsync()).Where(a => time(a) >= since && (employeeId == null || employee(a) == employeeId)).ToArray();

    /// <summary>
    /// Half-open: start included, end excluded, so adjacent periods never count a record twice.
    /// With start 08:00 and end 12:00, a record at 12:00 falls into the next period.
    /// </summary>
    public async Task<IEnumerable<T>> GetPeriodAsync(DateTimeOffset start, DateTimeOffset end, int? employeeId = null)
        => (await GetAllAsync()).Where(a => time(a) >= start && time(a) < end && (employeeId == null || employee(a) == employeeId)).ToArray();

    public async Task<DateTime?> GetBeginning()
    {
        var all = (await GetAllAsync()).ToArray();
        // Null when empty, because Min on an empty sequence throws; .DateTime drops the offset and
        // keeps the clock time as stored.
        return all.Length == 0 ? null : all.Min(time).DateTime;
    }

    /// <summary>
    /// Each record is keyed in the table by its guid from the key selector.
    /// </summary>
    public Task<bool> InsertManyAsync(IEnumerable<T> things) => run(() => store.InsertManyAsync(SqliteLocalRecord.FromMany(things, key)));

    public Task<bool> MergeAsync(IEnumerable<T> things) => run(() => store.MergeAsync(things, key));

    public Task<bool> UpdateAsync(T thing) => run(() => store.UpdateAsync(thing, key(thing)));

    public Task<bool> RemoveAsync(T thing) => run(() => store.DeleteAsync<T>(key(thing)));

    public Task<bool> ClearAsync() => run(() => store.DeleteRecordsAsync<T>());

    public Task<bool> ClearOldAsync()
        => run(async () =>
        {
            // Uses local now: with a seven-day window at noon, records timed before noon seven
            // days earlier are removed.
            var cutOff = DateTimeOffset.Now - KeepWindow;
            // Deletes one record at a time, so an exception partway leaves the earlier deletes
            // done and the call returns false.
            foreach (var old in (await GetAllAsync()).Where(a => time(a) < cutOff))
            {
                await store.DeleteAsync<T>(key(old));
            }
        });

    public Task<DateTimeOffset?> GetSyncTimeAsync() => store.GetSyncTimeAsync<T>();

    public Task SetSyncTimeAsync(DateTimeOffset time) => store.SetSyncTimeAsync<T>(time);

    public Task<ResultMessage> ClearSyncInfo() => store.ClearSyncInfo(entryName);

    public async Task<long?> GetSyncVersionAsync()
    {
        using var db = new ClientDataStoreContext(fullPath);
        var version = await DbSyncHelper.GetSyncVersionAsync(db, entryName);
        // A failed lookup reads as no version rather than an error.
        return version.Success ? version.Result : null;
    }

    public async Task SetSyncVersionAsync(DateTimeOffset time, long version)
    {
        using var db = new ClientDataStoreContext(fullPath);
        await DbSyncHelper.SetSyncVersionAsync(db, time, version, entryName);
    }

    /// <summary>
    /// Shared by all writes: true once the change completes, false after logging any exception it
    /// throws.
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
