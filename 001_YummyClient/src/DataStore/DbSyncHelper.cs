using Microsoft.EntityFrameworkCore;
using Yummy.Types;

namespace Yummy.Client.DataStore;

/// <summary>
/// The sync bookkeeping that the typed datastores share: one Syncs row per store entry name,
/// holding the last sync time and the server version synced to.
/// </summary>
public static class DbSyncHelper
{
    public static async Task<ResultMessage<DateTimeOffset?>> GetSyncTimeAsync(ClientDataStoreContext db, string entryName)
    {
        try
        {
            var sync = await db.Syncs.AsNoTracking().Where(a => a.RecordType == entryName).OrderByDescending(a => a.Id).FirstOrDefaultAsync();
            return ResultMessage<DateTimeOffset?>.Succeed(sync?.SyncTime);
        }
        catch (Exception e)
        {
            return ResultMessage<DateTimeOffset?>.Fail(e.Message);
        }
    }

    public static async Task<ResultMessage<long?>> GetSyncVersionAsync(ClientDataStoreContext db, string entryName)
    {
        try
        {
            var sync = await db.Syncs.AsNoTracking().Where(a => a.RecordType == entryName).OrderByDescending(a => a.Id).FirstOrDefaultAsync();
            return ResultMessage<long?>.Succeed(sync?.Version);
        }
        catch (Exception e)
        {
            return ResultMessage<long?>.Fail(e.Message);
        }
    }

    /// <summary>
    /// Sets the sync time and keeps the stored version.
    /// </summary>
    public static async Task SetSyncTimeAsync(ClientDataStoreContext db, DateTimeOffset time, string entryName)
    {
        var sync = await single(db, entryName);
        sync.SyncTime = time;
        await db.SaveChangesAsync();
    }

    public static async Task SetSyncVersionAsync(ClientDataStoreContext db, DateTimeOffset time, long version, string entryName)
    {
        var sync = await single(db, entryName);
        sync.SyncTime = time;
        sync.Version = version;
        await db.SaveChangesAsync();
    }

    /// <summary>
    /// Removes the entry's sync time and version, so the next sync starts from nothing.
    /// </summary>
    public static async Task<ResultMessage> ClearSyncInfo(ClientDataStoreContext db, string entryName)
    {
        try
        {
            db.Syncs.RemoveRange(await db.Syncs.Where(a => a.RecordType == entryName).ToArrayAsync());
            await db.SaveChangesAsync();
            return ResultMessage.EmptySuccess;
        }
        catch (Exception e)
        {
            return ResultMessage.Fail(e.Message);
        }
    }

    /// <summary>
    /// The entry's one tracked row, made when missing; extra rows are removed.
    /// </summary>
    private static async Task<SqliteRecordSync> single(ClientDataStoreContext db, string entryName)
    {
        var syncs = await db.Syncs.Where(a => a.RecordType == entryName).OrderByDescending(a => a.Id).ToArrayAsync();
        if (syncs.Length == 0)
        {
            var sync = new SqliteRecordSync(entryName, DateTimeOffset.MinValue);
            db.Syncs.Add(sync);
            return sync;
        }
        db.Syncs.RemoveRange(syncs.Skip(1));
        return syncs[0];
    }
}
