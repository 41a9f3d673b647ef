/*
 * Keeps pallets in a per-organisation SQLite file that has dbPath's file name but sits under
 * saveDbPath, and creates that database on first use. Every read and write first awaits
 * ensureCreated, which migrates the database once per instance under an async lock, so the schema
 * exists before any record call. Writes run through run, which logs exceptions and returns false.
 * Sync time goes through SqliteDataStore, while the sync version is stored through DbSyncHelper
 * under the Pallet type's full name.
 */
using Microsoft.EntityFrameworkCore;
using Yummy.Logging;
using Yummy.Packing;
using Yummy.Types;

namespace Yummy.Client.DataStore;

/// <summary>
/// The local store of pallets, kept as JSON records keyed by pallet guid in the organisation's own
/// database file under saveDbPath (so pallets of two organisations on one machine never mix). A
/// pallet belongs to the time it was packed; ClearOldAsync drops those packed before the keep window.
/// </summary>
public class PalletDataStore : ISeriousDatastore<Pallet>
{
    private readonly string palletDbPath;
    private readonly SqliteDataStore store;
    private readonly ILoggerFacade logger;
    private readonly Nito.AsyncEx.AsyncLock migrate = new();
    /// <summary>
    /// Set only after MigrateAsync completes; if migration throws, it stays false and the next call
    /// tries again.
    /// </summary>
    private bool migrated;

    public PalletDataStore(string dbPath, string saveDbPath, ILoggerFacade logger, TimeSpan keepWindow)
    {
        Directory.CreateDirectory(saveDbPath);
        // Only the file name of dbPath is kept. For example, a dbPath of data/farm.db with a
        // saveDbPath of pallets/org gives pallets/org/farm.db.
        this.palletDbPath = Path.Combine(saveDbPath, Path.GetFileName(dbPath));
        this.store = new SqliteDataStore(palletDbPath, logger);
        this.logger = logger;
        KeepWindow = keepWindow;
    }

    public TimeSpan KeepWindow { get; }

    public async Task<IEnumerable<Pallet>> GetAllAsync()
    {
        await ensureCreated();
        return await store.GetRecordsAsync<Pallet>();
    }

    /// <summary>
    /// PackedAt is a DateTimeOffset here, so the comparison is between instants regardless of
    /// offset.
    /// </summary>
    public async Task<IEnumerable<Pallet>> GetSinceAsync(DateTimeOffset since, int? employeeId = null)
        => (await GetAllAsync()).Where(a => a.PackedAt >= since).ToArray();

    /// <summary>
    /// The start is inclusive and the end exclusive, so back-to-back periods never count a pallet
    /// twice.
    /// </summary>
    public async Task<IEnumerable<Pallet>> GetPeriodAsync(DateTimeOffset start, DateTimeOffset end, int? employeeId = null)
        => (await GetAllAsync()).Where(a => a.PackedAt >= start && a.PackedAt < end).ToArray();

    public async Task<DateTime?> GetBeginning()
    {
        var all = (await GetAllAsync()).ToArray();
        // The earliest time is converted to local time for callers; an empty store gives null,
        // since Min throws when there are no elements.
        return all.Length == 0 ? null : all.Min(a => a.PackedAt).LocalDateTime;
    }

    public Task<bool> InsertManyAsync(IEnumerable<Pallet> things)
        => run(() => store.InsertManyAsync(SqliteLocalRecord.FromMany(things, a => a.PalletGuid)));

    public Task<bool> MergeAsync(IEnumerable<Pallet> things)
        => run(() => store.MergeAsync(things, a => a.PalletGuid));

    public Task<bool> UpdateAsync(Pallet thing)
        => run(() => store.UpdateAsync(thing, thing.PalletGuid));

    public Task<bool> RemoveAsync(Pallet thing)
        => run(() => store.DeleteAsync<Pallet>(thing.PalletGuid));

    public Task<bool> ClearAsync() => run(() => store.DeleteRecordsAsync<Pallet>());

    public Task<bool> ClearOldAsync()
        => run(async () =>
        {
            var cutOff = DateTimeOffset.Now - KeepWindow;
            // Reads every record and deletes each old pallet separately; a failure part way leaves
            // the pallets already deleted gone, and run reports false.
            foreach (var old in (await store.GetRecordsAsync<Pallet>()).Where(a => a.PackedAt < cutOff))
            {
                await store.DeleteAsync<Pallet>(old.PalletGuid);
            }
        });

    public async Task<DateTimeOffset?> GetSyncTimeAsync()
    {
        await ensureCreated();
        return await store.GetSyncTimeAsync<Pallet>();
    }

    public async Task SetSyncTimeAsync(DateTimeOffset time)
    {
        await ensureCreated();
        await store.SetSyncTimeAsync<Pallet>(time);
    }

    public async Task<long?> GetSyncVersionAsync()
    {
        await ensureCreated();
        using var db = new ClientDataStoreContext(palletDbPath);
        var version = await DbSyncHelper.GetSyncVersionAsync(db, typeof(Pallet).FullName!);
        return version.Success ? version.Result : null;
    }

    public async Task SetSyncVersionAsync(DateTimeOffset time, long version)
    {
        await ensureCreated();
        using var db = new ClientDataStoreContext(palletDbPath);
        await DbSyncHelper.SetSyncVersionAsync(db, time, version, typeof(Pallet).FullName!);
    }

    public async Task<ResultMessage> ClearSyncInfo()
    {
        await ensureCreated();
        return await store.ClearSyncInfo(typeof(Pallet).FullName!);
    }

    /// <summary>
    /// The organisation's pallet database is created (migrated) on first use.
    /// </summary>
    private async Task ensureCreated()
    {
        // The lock makes concurrent first calls wait for a single migration instead of running it
        // in parallel.
        using (await migrate.LockAsync())
        {
            if (migrated) { return; }
            using (var db = new ClientDataStoreContext(palletDbPath))
            {
                await db.Database.MigrateAsync();
            }
            migrated = true;
        }
    }

    /// <summary>
    /// ensureCreated sits inside the try, so a migration failure during a write is logged and
    /// returned as false, whereas the reads let it throw.
    /// </summary>
    private async Task<bool> run(Func<Task> change)
    {
        try
        {
            await ensureCreated();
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
