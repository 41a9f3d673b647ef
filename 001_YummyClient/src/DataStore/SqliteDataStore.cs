using Microsoft.EntityFrameworkCore;
using Newtonsoft.Json;
using Yummy.Logging;
using Yummy.Types;

namespace Yummy.Client.DataStore;

/// <summary>
/// A sqlite datastore for storing records and the current sync timestamps.
/// </summary>
public class SqliteDataStore(string fullPath, ILoggerFacade logger)
{
    private string fullPath = fullPath;
    private readonly ILoggerFacade logger = logger;

    /// <summary>
    /// Serialises every write in this instance so a read-check-write step cannot interleave with
    /// another. Reads never take it, and other instances or processes on the same file are not
    /// covered.
    /// </summary>
    private Nito.AsyncEx.AsyncLock mutex = new();

    /// <summary>
    /// Retrieve all instances of a record of type T.
    /// </summary>
    public async Task<IEnumerable<T>> GetRecordsAsync<T>()
    {
        // Records are keyed by the type's full name, so renaming or moving T leaves the rows
        // already stored under the old name unreachable through this method.
        var recordType = typeof(T).FullName;

        // Each call opens and disposes its own context, so no entity stays tracked between calls
        // and every method sees only what is committed.
        using (var db = new ClientDataStoreContext(fullPath))
        {
            return await db.Records
                .Where(a => a.RecordType == recordType)
                .Select(a => SqliteLocalRecord.Rehydrate<T>(a))
                .ToListAsync();
        }
    }

    /// <summary>
    /// Retrieve all records of a given type.
    /// </summary>
    public async Task<IEnumerable<SqliteLocalRecord>> GetRecordsAsync(string recordType)
    {
        using (var db = new ClientDataStoreContext(fullPath))
        {
            return await db.Records.Where(a => a.RecordType == recordType).ToArrayAsync();
        }
    }

    /// <summary>
    /// Retrieve a local record.
    /// </summary>
    public async Task<SqliteLocalRecord?> GetAsync(string recordType, Guid guid)
    {
        using (var db = new ClientDataStoreContext(fullPath))
        {
            // AsNoTracking means changes to the returned record are not saved. Pass it to
            // UpdateAsync(SqliteLocalRecord) to persist them.
            return await db.Records.AsNoTracking().FirstOrDefaultAsync(a => a.RecordType == recordType && a.RecordGuid == guid);
        }
    }

    /// <summary>
    /// Retrieve a local record.
    /// </summary>
    public async Task<T?> GetAsync<T>(Guid guid) where T : class
    {
        var recordType = typeof(T).FullName;

        using (var db = new ClientDataStoreContext(fullPath))
        {
            var existing = await db.Records.AsNoTracking().FirstOrDefaultAsync(a => a.RecordType == recordType && a.RecordGuid == guid);
            if (existing == null) { return null; }

            return SqliteLocalRecord.Rehydrate<T>(existing);
        }
    }

    /// <summary>
    /// Retrieve a local record.
    /// </summary>
    public async Task<T?> GetAsync<T>(int id) where T : class
    {
        var recordType = typeof(T).FullName;

        using (var db = new ClientDataStoreContext(fullPath))
        {
            var existing = await db.Records.AsNoTracking().FirstOrDefaultAsync(a => a.RecordType == recordType && a.RecordId == id);
            if (existing == null) { return null; }

            return SqliteLocalRecord.Rehydrate<T>(existing);
        }
    }

    /// <summary>
    /// Update the record of the given record.Id
    /// </summary>
    public async Task UpdateAsync(SqliteLocalRecord record)
    {
        using (await mutex.LockAsync())
        {
            using (var db = new ClientDataStoreContext(fullPath))
            {
                // Matches on the row's own Id, not on RecordGuid or RecordId. This lets the lookup
                // keys themselves be rewritten below.
                var existing = await db.Records.FirstOrDefaultAsync(a => a.Id == record.Id);
                if (existing == null)
                {
                    // A missing row throws rather than inserting. Use InsertAsync or a merge when
                    // the record may not exist yet.
                    throw new Exception("Update failed: Record not found " + record.RecordType + ":" + record.Id);
                }

                existing.RecordGuid = record.RecordGuid;
                existing.RecordType = record.RecordType;
                existing.RecordId = record.RecordId;
                existing.Data = record.Data;

                await db.SaveChangesAsync();
            }
        }
    }

    /// <summary>
    /// Update the first record of recordType with the given primaryKey with data.
    /// </summary>
    public async Task UpdateAsync(Guid recordGuid, string recordType, string data)
    {
        using (await mutex.LockAsync())
        {
            using (var db = new ClientDataStoreContext(fullPath))
            {
                // If several rows share this guid and type, only the first one returned is
                // changed.
                var r = await db.Records.FirstOrDefaultAsync(a => a.RecordGuid == recordGuid && a.RecordType == recordType);
                if (r == null)
                {
                    throw new Exception("Update failed: Record not found " + recordType + ":" + recordGuid);
                }

                r.Data = data;
                await db.SaveChangesAsync();
            }
        }
    }

    /// <summary>
    /// Update the first record of recordType with the given primaryKey with data.
    /// </summary>
    public async Task UpdateAsync<T>(T entity, Guid primaryKey)
    {
        // Serialised before taking the lock so the lock is held only for the database round trip.
        var jsonData = JsonConvert.SerializeObject(entity, Serialisation.Utils.JsonSettings);
        var recordType = typeof(T).FullName;

        using (await mutex.LockAsync())
        {
            using (var db = new ClientDataStoreContext(fullPath))
            {
                var r = await db.Records.FirstOrDefaultAsync(a => a.RecordGuid == primaryKey && a.RecordType == recordType);
                if (r == null)
                {
                    throw new Exception("Update failed: Record not found " + recordType + ":" + primaryKey);
                }

                r.Data = jsonData;
                await db.SaveChangesAsync();
            }
        }
    }

    /// <summary>
    /// Update the first record of recordType with the given primaryKey with data.
    /// </summary>
    public async Task UpdateAsync<T>(T entity, int primaryKey)
    {
        var jsonData = JsonConvert.SerializeObject(entity, Serialisation.Utils.JsonSettings);
        var recordType = typeof(T).FullName;

        using (await mutex.LockAsync())
        {
            using (var db = new ClientDataStoreContext(fullPath))
            {
                // Only Data changes. The guid, id and type of the matched row keep their stored
                // values.
                var r = await db.Records.FirstOrDefaultAsync(a => a.RecordId == primaryKey && a.RecordType == recordType);
                if (r == null)
                {
                    throw new Exception("Update failed: Record not found " + recordType + ":" + primaryKey);
                }

                r.Data = jsonData;
                await db.SaveChangesAsync();
            }
        }

    }
    
    /// <summary>
    /// Update the first record of recordType with the given primaryKey with data.
    /// </summary>
    public async Task UpdateAsync(int recordId, string recordType, string data)
    {
        using (await mutex.LockAsync())
        {
            using (var db = new ClientDataStoreContext(fullPath))
            {
                var r = await db.Records.FirstOrDefaultAsync(a => a.RecordId == recordId && a.RecordType == recordType);
                if (r == null)
                {
                    throw new Exception("Update failed: Record not found " + recordType + ":" + recordId);
                }

                r.Data = data;
                await db.SaveChangesAsync();
            }
        }
    }

    /// <summary>
    /// Insert a new entity record.
    /// </summary>
    public Task InsertAsync<T>(T entity, Guid primaryKey)
    {
        var record = SqliteLocalRecord.From(entity, primaryKey);
        return InsertAsync(record);
    }

    /// <summary>
    /// Insert a new entity record.
    /// </summary>
    public Task InsertAsync<T>(T entity, int primaryKey)
    {
        var record = SqliteLocalRecord.From(entity, primaryKey);
        return InsertAsync(record);
    }

    /// <summary>
    /// Insert a new entity record.
    /// </summary>
    public Task InsertAsync<T>(T entity, Guid? pkGuid, int? pkInt)
    {
        var record = SqliteLocalRecord.From(entity, pkGuid, pkInt);
        return InsertAsync(record);
    }

    /// <summary>
    /// Insert new records.
    /// </summary>
    public async Task InsertAsync(SqliteLocalRecord record)
    {
        using (await mutex.LockAsync())
        {
            using (var db = new ClientDataStoreContext(fullPath))
            {
                // The record is added as given. A duplicate key is rejected only if the database
                // enforces it, and the failure surfaces from SaveChangesAsync.
                db.Add(record);
                await db.SaveChangesAsync();
            }
        }
    }

    /// <summary>
    /// Insert new records.
    /// </summary>
    public Task InsertManyAsync<T>(IEnumerable<T> incoming, Func<T, Guid?> guidSelector, Func<T, int?> intSelector)
    {
        var records = SqliteLocalRecord.FromMany(incoming, guidSelector, intSelector);
        return InsertManyAsync(records);
    }

    /// <summary>
    /// Insert new records.
    /// </summary>
    public async Task InsertManyAsync(IEnumerable<SqliteLocalRecord> records)
    {
        using (await mutex.LockAsync())
        {
            using (var db = new ClientDataStoreContext(fullPath))
            {
                foreach (var record in records)
                {
                    db.Add(record);
                }
                // A single SaveChangesAsync writes the whole batch at once. If one insert fails,
                // none of the batch is stored. An empty sequence writes nothing.
                await db.SaveChangesAsync();
            }
        }
    }

    /// <summary>
    /// Delete a record.
    /// </summary>
    public Task DeleteAsync<T>(Guid guid)
    {
        var fullname = typeof(T).FullName;

        return DeleteAsync(fullname, guid);
    }

    /// <summary>
    /// Delete a record.
    /// </summary>
    public async Task DeleteAsync(string recordType, Guid guid)
    {
        using (await mutex.LockAsync())
        {
            using (var db = new ClientDataStoreContext(fullPath))
            {
                var record = await db.Records.Where(a => a.RecordType == recordType && a.RecordGuid == guid).FirstOrDefaultAsync();
                // A missing record is not an error, so deleting twice or deleting an unknown key
                // completes quietly.
                if (record != null)
                {
                    db.Remove(record);
                }

                // Runs even when nothing was removed, which then writes nothing.
                await db.SaveChangesAsync();
            }
        }
    }

    /// <summary>
    /// Delete a record.
    /// </summary>
    public Task DeleteAsync<T>(int id)
    {
        var fullname = typeof(T).FullName;
        return DeleteAsync(fullname, id);
    }

    /// <summary>
    /// Delete a record.
    /// </summary>
    public async Task DeleteAsync(string recordType, int id)
    {
        using (await mutex.LockAsync())
        {
            using (var db = new ClientDataStoreContext(fullPath))
            {
                // Only the first match is removed. Other rows with the same type and id stay.
                var record = await db.Records.Where(a => a.RecordType == recordType && a.RecordId == id).FirstOrDefaultAsync();
                if (record != null)
                {
                    db.Remove(record);
                }

                await db.SaveChangesAsync();
            }
        }
    }

    /// <summary>
    /// Delete all records of type recordType.
    /// </summary>
    public Task DeleteRecordsAsync<T>()
    {
        var fullname = typeof(T).FullName;
        return DeleteRecordsAsync(fullname);
    }

    /// <summary>
    /// Delete all records of type recordType.
    /// </summary>
    public async Task DeleteRecordsAsync(string recordType)
    {
        using (await mutex.LockAsync())
        {
            using (var db = new ClientDataStoreContext(fullPath))
            {
                // The rows are loaded before removal because RemoveRange needs tracked entities.
                var existingRecords = await db.Records.Where(a => a.RecordType == recordType).ToListAsync();

                db.RemoveRange(existingRecords);
                await db.SaveChangesAsync();
            }
        }
    }

    /// <summary>
    /// Replace all records of datatype T with the given entities.
    /// </summary>
    public Task ReplaceAllAsync<T>(IEnumerable<T> entities)
    {
        var recordType = typeof(T).FullName;
        // The records are built lazily, during the loop in the overload below, which runs under
        // the lock.
        var incomingRecords = entities.Select(a => SqliteLocalRecord.From(a));
        return ReplaceAllAsync(recordType, incomingRecords);
    }

    /// <summary>
    /// Replace all records of datatype recordType with the given entities.
    /// </summary>
    public async Task ReplaceAllAsync(string recordType, IEnumerable<SqliteLocalRecord> records)
    {
        using (await mutex.LockAsync())
        {
            using (var db = new ClientDataStoreContext(fullPath))
            {
                // Removal and insertion go through one SaveChangesAsync, so readers never see the
                // type half-replaced. An empty input leaves the type with no rows.
                var existingRecords = await db.Records.Where(a => a.RecordType == recordType).ToListAsync();

                db.RemoveRange(existingRecords);

                foreach (var r in records)
                {
                    db.Add(r);
                }
                
                await db.SaveChangesAsync();
            }
        }
    }

    /// <summary>
    /// Merge records where Guid is used as the PK. Assumes all records can be retrieved via retrieved all.
    /// </summary>
    public Task MergeAsync<T>(IEnumerable<T> incoming, Func<T, Guid> guidSelector)
    {
        var records = SqliteLocalRecord.FromMany(incoming, guidSelector);
        // The non-null assertion is safe only for closed types. FullName is null for open generic
        // parameters.
        return MergeOnGuidAsync(typeof(T).FullName!, records);
    }

    /// <summary>
    /// Merge records where int is used as the PK. Assumes all records can be retrieved via retrieved all.
    /// </summary>
    public Task MergeAsync<T>(IEnumerable<T> incoming, Func<T, int> keySelector)
    {
        var records = SqliteLocalRecord.FromMany(incoming, keySelector);
        return MergeOnIntKeyAsync(typeof(T).FullName!, records);
    }

    /// <summary>
    /// Merge records where nullable Guid or int is used as the PK. Assumes all records can be retrieved via retrieved all.
    /// </summary>
    public Task MergeAsync<T>(IEnumerable<T> incoming, Func<T, Guid?> guidSelector, Func<T, int?> intSelector)
    {
        var records = SqliteLocalRecord.FromMany(incoming, guidSelector, intSelector);
        return MergeOnGuidOrIntKeyAsync(typeof(T).FullName!, records);
    }

    /// <summary>
    /// Merge records where Guid is used as the PK. Assumes all records can be retrieved via retrieved all.
    /// </summary>
    public async Task MergeOnGuidAsync(string recordType, IEnumerable<SqliteLocalRecord> incomingRecords)
    {
        (var _, var incomingGuids) = (recordType, incomingRecords.Select(a => a.RecordGuid!.Value).ToArray());

        // The existence check and the writes share the lock so no other write in this instance can
        // add the same guid in between.
        using (await mutex.LockAsync())
        {
            using (var db = new ClientDataStoreContext(fullPath))
            {

                // Check what exists
                var existingGuids = await db.Records.Where(a => a.RecordType == recordType && a.RecordGuid.HasValue && incomingGuids.Contains(a.RecordGuid.Value)).Select(a => a.RecordGuid!.Value).ToListAsync();

                // Update
                var updatingRecords = incomingRecords.Where(a => existingGuids.Contains(a.RecordGuid!.Value)).ToArray();
                foreach (var r in updatingRecords)
                {
                    // Loaded with tracking so that setting Data below is saved. Each match costs
                    // one query.
                    var local = await db.Records.FirstOrDefaultAsync(a => a.RecordType == recordType && a.RecordGuid == r.RecordGuid);
                    // Guards against the row vanishing between the key query and this lookup.
                    if (local == null) { continue; }

                    // Only Data is replaced. The stored row keeps its own Id and keys.
                    local.Data = r.Data;
                }

                // Insert
                var addingRecords = incomingRecords.Where(a => !existingGuids.Contains(a.RecordGuid!.Value));
                foreach (var r in addingRecords)
                {
                    db.Add(r);
                }

                // Updates and inserts are committed together, so a failed insert also discards the
                // updates.
                await db.SaveChangesAsync();
            }
        }
    }

    /// <summary>
    /// Merge records where int is used as the PK. Assumes all records can be retrieved via retrieved all.
    /// </summary>
    public async Task MergeOnIntKeyAsync(string recordType, IEnumerable<SqliteLocalRecord> incomingRecords)
    {
        (var _, var incomingKeys) = (recordType, incomingRecords.Select(a => a.RecordId!.Value).ToArray());

        // Same flow as the guid merge, keyed on RecordId. Every incoming record must carry an id,
        // or Value throws before the lock is taken.
        using (await mutex.LockAsync())
        {
            using (var db = new ClientDataStoreContext(fullPath))
            {

                // Check what exists
                var existingKeys = await db.Records.Where(a => a.RecordType == recordType && a.RecordId.HasValue && incomingKeys.Contains(a.RecordId.Value)).Select(a => a.RecordId!.Value).ToListAsync();

                // Update
                var updatingRecords = incomingRecords.Where(a => existingKeys.Contains(a.RecordId!.Value)).ToArray();
                foreach (var r in updatingRecords)
                {
                    var local = await db.Records.FirstOrDefaultAsync(a => a.RecordType == recordType && a.RecordId == r.RecordId);
                    if (local == null) { continue; }

                    local.Data = r.Data;
                }

                // Insert
                var addingRecords = incomingRecords.Where(a => !existingKeys.Contains(a.RecordId!.Value));
                foreach (var r in addingRecords)
                {
                    db.Add(r);
                }

                await db.SaveChangesAsync();
            }
        }
    }

    /// <summary>
    /// Merge records where nullable Guid or int is used as the PK. Assumes all records can be retrieved via retrieved all.
    /// </summary>
    public async Task MergeOnGuidOrIntKeyAsync(string recordType, IEnumerable<SqliteLocalRecord> incomingRecords)
    {
        (var _, var incomingGuids, var incomingInts) = (recordType, incomingRecords.Where(a => a.RecordGuid.HasValue).Select(a => a.RecordGuid!.Value).ToArray(), incomingRecords.Where(a => a.RecordId.HasValue).Select(a => a.RecordId!.Value).ToArray());

        using (await mutex.LockAsync())
        {
            using (var db = new ClientDataStoreContext(fullPath))
            {

                // Check what exists
                var existingGuids = await db.Records.Where(a => a.RecordType == recordType && a.RecordGuid.HasValue && incomingGuids.Contains(a.RecordGuid.Value)).Select(a => a.RecordGuid!.Value).ToListAsync();

                // Update
                var updatingGuidRecords = incomingRecords.Where(a => a.RecordGuid.HasValue && existingGuids.Contains(a.RecordGuid.Value)).ToArray();

                var existingInts = await db.Records.Where(a => a.RecordType == recordType && a.RecordId.HasValue && incomingInts.Contains(a.RecordId.Value)).Select(a => a.RecordId!.Value).ToListAsync();

                // Excludes guid matches by reference, so the same record is never updated twice.
                // This works because the arrays hold the same instances taken from
                // incomingRecords.
                var updatingIntRecords = incomingRecords.Where(a => !updatingGuidRecords.Contains(a) && a.RecordId.HasValue && existingInts.Contains(a.RecordId.Value)).ToArray();

                foreach (var r in updatingGuidRecords)
                {
                    var local = await db.Records.FirstOrDefaultAsync(a => a.RecordType == recordType && a.RecordGuid == r.RecordGuid);
                    if (local == null) { continue; }

                    local.Data = r.Data;
                }

                foreach (var r in updatingIntRecords)
                {
                    var local = await db.Records.FirstOrDefaultAsync(a => a.RecordType == recordType && a.RecordId == r.RecordId);
                    if (local == null) { continue; }

                    local.Data = r.Data;
                }

                // Insert
                var addingRecords = incomingRecords.Where(a => !updatingGuidRecords.Contains(a) && !updatingIntRecords.Contains(a));
                foreach (var r in addingRecords)
                {
                    db.Add(r);
                }

                await db.SaveChangesAsync();
            }
        }
    }

    /// <summary>
    /// Retrieve the last sync timestamp for the given record type.
    /// </summary>
    public Task<DateTimeOffset?> GetSyncTimeAsync<T>()
    {
        var recordType = typeof(T).FullName!;

        return GetSyncTimeAsync(recordType);
    }

    /// <summary>
    /// Retrieve the last sync timestamp for the given record type.
    /// </summary>
    public async Task<DateTimeOffset?> GetSyncTimeAsync(string recordType)
    {
        using (var db = new ClientDataStoreContext(fullPath))
        {
            // Returns null when the type has never been synced. If several rows exist, no order is
            // imposed, so any of them may be returned.
            return (await db.Syncs.AsNoTracking().Where(a => a.RecordType == recordType).FirstOrDefaultAsync())?.SyncTime;
        }
    }

    /// <summary>
    /// Store the last sync timestamp for type T.
    /// </summary>
    public Task SetSyncTimeAsync<T>(DateTimeOffset time)
    {
        var recordType = typeof(T).FullName!;

        return SetSyncTimeAsync(recordType, time);
    }

    /// <summary>
    /// Store the last sync timestamp for type recordType.
    /// </summary>
    public async Task SetSyncTimeAsync(string recordType, DateTimeOffset time)
    {
        using (await mutex.LockAsync())
        {
            using (var db = new ClientDataStoreContext(fullPath))
            {
                // The rows are sorted in memory after loading. The newest row is kept and updated,
                // and any other rows are removed, so each type ends with exactly one row.
                var syncs = (await db.Syncs.Where(a => a.RecordType == recordType).ToArrayAsync()).OrderByDescending(a => a.SyncTime).ToArray();
                if (syncs.Any())
                {
                    // For example, three rows for the type leave one row holding the new time,
                    // with the other two deleted in the same save. The new time replaces the old
                    // one even if it is earlier.
                    syncs[0].SyncTime = time;
                    for (var i = 1; i < syncs.Length; i++)
                    {
                        db.Remove(syncs[i]);
                    }
                }
                else
                {
                    // The first sync for a type creates its single row.
                    var sync = new SqliteRecordSync(recordType, time);
                    db.Add(sync);
                }
                await db.SaveChangesAsync();
            }
        }
    }

    /// <summary>
    /// Clear the last sync timestamp for type T.
    /// </summary>
    public Task ClearSyncInfo<T>()
    {
        var recordType = typeof(T).FullName!;
        // Returns the inner task as a plain Task, so a caller of this overload cannot read the
        // ResultMessage.
        return ClearSyncInfo(recordType);
    }

    /// <summary>
    /// Clear the last sync timestamp for type recordType.
    /// </summary>
    public async Task<ResultMessage> ClearSyncInfo(string recordType)
    {
        using (await mutex.LockAsync())
        {
            using (var db = new ClientDataStoreContext(fullPath))
            {
                // Failures come back as a failed ResultMessage instead of an exception, so callers
                // must check the result. Lock acquisition and context creation happen outside this
                // try.
                try
                {
                    // Every row for the type is removed whatever its Version. The ordering does
                    // not change what gets removed.
                    var ps = (await db.Syncs.Where(a => a.RecordType == recordType).OrderByDescending(a => a.Version).ToArrayAsync()).ToArray();
                    db.RemoveRange(ps);

                    await db.SaveChangesAsync();
                    // Also returned as success when the type had no rows.
                    return ResultMessage.EmptySuccess;
                }
                catch (Exception e)
                {
                    return ResultMessage.Fail(e.Message);
                }
            }
        }
    }
}
