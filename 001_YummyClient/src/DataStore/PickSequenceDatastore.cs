/*
 * Stores pick-sequence records in a local database file through EF Core and a shared context
 * class. It offers reads, time-range queries, inserts, raw-SQL updates and deletes, a batched
 * upsert, retention pruning and sync bookkeeping. Apart from GetSyncVersionAsync and a DeleteAsync
 * call with no keys, each operation first takes the instance's AsyncLock and then opens a fresh
 * context on the same file, so calls run one at a time and no context outlives its call. Inserts
 * and merges drop records older than KeepWindow, and ClearOldAsync prunes stored rows against the
 * same window. Methods returning bool log exceptions and report false; the others have no catch,
 * so exceptions reach the caller.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Storage.ValueConversion;
using Nito.AsyncEx;
using Yummy.Logging;
using Yummy.Picking;
using Yummy.Types;

namespace Yummy.Client.DataStore;

public class PickSequenceDatastore : IRegularDatastore<PickSequence, Guid>, ISeriousDatastore<PickSequence>, IMergeableDatastore<PickSequence>
{
    /// <summary>
    /// Key under which DbSyncHelper keeps this table's sync time and version, keeping them apart
    /// from other entries in the same file.
    /// </summary>
    private const string syncEntryName = "picksequence";
    private readonly string fullPath;
    private readonly ILoggerFacade logger;
    /// <summary>
    /// Raw SQL skips EF Core's model value conversion, so PickedAt values are turned into this
    /// converter's long form by hand before being passed as parameters.
    /// </summary>
    private readonly DateTimeOffsetToBinaryConverter dtofConverter;
    /// <summary>
    /// Serializes operations on this object only; another instance opened on the same file has its
    /// own lock.
    /// </summary>
    private readonly AsyncLock mutex = new AsyncLock();

    public PickSequenceDatastore(string fullPath, ILoggerFacade logger, TimeSpan keepWindow)
    {
        this.fullPath = fullPath;
        this.logger = logger;
        this.KeepWindow = keepWindow;

        this.dtofConverter = new DateTimeOffsetToBinaryConverter();
    }

    /// <summary>
    /// Retention span: a record with PickedAt at or before Now minus this value is skipped by
    /// InsertManyAsync and MergeAsync and deleted by ClearOldAsync.
    /// </summary>
    public TimeSpan KeepWindow { get; private set; }

    /// <summary>
    /// AsNoTracking returns detached entities, which suits a context that is disposed as soon as
    /// the method returns.
    /// </summary>
    public async Task<IEnumerable<PickSequence>> GetAllAsync()
    {
        using var mutexLock = await mutex.LockAsync();

        using ClientDataStoreContext db = new ClientDataStoreContext(fullPath);
        return await db.PickSequence.AsNoTracking().ToListAsync();
    }

    public async Task<bool> InsertManyAsync(IEnumerable<PickSequence> things)
    {
        using var mutexLock = await mutex.LockAsync();

        using ClientDataStoreContext db = new ClientDataStoreContext(fullPath);
        try
        {
            // Strict comparison: with a KeepWindow of 7 days and Now at noon on the 10th, a record
            // picked exactly at noon on the 3rd is skipped and one a second later is kept. If
            // every item falls outside the window, nothing is added and the method still returns
            // true.
            var inWindow = things.Where(a => a.PickedAt > DateTimeOffset.Now - KeepWindow).ToList();

            await db.PickSequence.AddRangeAsync(inWindow);

            await db.SaveChangesAsync();

            return true;
        }
        catch (Exception ex)
        {
            // Any exception from the add or the save is logged and turned into false; nothing is
            // rethrown.
            logger.Error(ex);
            return false;
        }

    }

    public async Task<bool> UpdateAsync(PickSequence thing)
    {        
        // {0} is the PickSequenceGuid that selects the row and {1} to {5} are the columns
        // overwritten, so the argument order passed to ExecuteSqlRawAsync must follow these
        // indices; EF Core sends each as a database parameter.
        string updateSQL = @"
                                   Update [PickSequence]
                                   Set
                                        [PickSequenceId] = {1},
                                        [PickRecordGuid] = {2},
                                        [EmployeeId] = {3},
                                        [PickedAt] = {4},
                                        [SequenceNumber] = {5}
                                   Where PickSequenceGuid = {0}
            ";

        using var mutexLock = await mutex.LockAsync();

        using ClientDataStoreContext db = new ClientDataStoreContext(fullPath);
        try
        {

            // If no row has this PickSequenceGuid, nothing changes and the method still returns
            // true; PickedAt is not checked against KeepWindow here.
            await db.Database.ExecuteSqlRawAsync(updateSQL, thing.PickSequenceGuid, thing.PickSequenceId,thing.PickRecordGuid,thing.EmployeeId,
                dtofConverter.ConvertToProvider(thing.PickedAt),
                thing.SequenceNumber);
            await db.SaveChangesAsync();
            return true;
        }
        catch (Exception ex)
        {
            logger.Error(ex);
            return false;
        }
    }

    public async Task<bool> RemoveAsync(PickSequence thing)
    {
        // Only the key is read from the given record; its other fields play no part, and a missing
        // row still yields true.
        string deleteSQL = @"
                                   Delete from [PickSequence]
                                   Where PickSequenceGuid = {0}
            ";

        using var mutexLock = await mutex.LockAsync();

        using ClientDataStoreContext db = new ClientDataStoreContext(fullPath);
        try
        {
            await db.Database.ExecuteSqlRawAsync(deleteSQL, thing.PickSequenceGuid);
            await db.SaveChangesAsync();
            return true;
        }
        catch (Exception ex)
        {
            logger.Error(ex);
            return false;
        }
    }

    public async Task<bool> ClearAsync()
    {
        // Only the PickSequence table is emptied; the sync time and version stay until
        // ClearSyncInfo is called.
        string deleteSQL = @"
                                   Delete from [PickSequence]
                            ";

        using var mutexLock = await mutex.LockAsync();

        using ClientDataStoreContext db = new ClientDataStoreContext(fullPath);
        try
        {
            await db.Database.ExecuteSqlRawAsync(deleteSQL);
            await db.SaveChangesAsync();
            return true;
        }
        catch (Exception ex)
        {
            logger.Error(ex);
            return false;
        }
    }

    public async Task<bool> MergeAsync(IEnumerable<PickSequence> things)
    {
        // The upsert has two statements: the UPDATE rewrites the row whose PickSequenceGuid
        // matches, and the INSERT ... SELECT runs only when changes() reports that the UPDATE
        // touched no row. A new key is therefore added and an existing key overwritten, never
        // duplicated.
        string upsertSQL = @"
                                   Update [PickSequence]
                                   Set
                                        [PickSequenceId] = {1},
                                        [PickRecordGuid] = {2},
                                        [EmployeeId] = {3},
                                        [PickedAt] = {4},
                                        [SequenceNumber] = {5}
                                   Where PickSequenceGuid = {0};
                                   Insert into [PickSequence](
                                         [PickSequenceGuid],
                                         [PickSequenceId],
                                         [PickRecordGuid],
                                         [EmployeeId],
                                         [PickedAt],
                                         [SequenceNumber])
                                    Select {0},{1},{2},{3},{4},{5}
                                    WHERE (Select Changes() = 0);
            ";

        using var mutexLock = await mutex.LockAsync();

        using ClientDataStoreContext db = new ClientDataStoreContext(fullPath);
        // One transaction spans the whole batch, so a failure on any record rolls back every
        // upsert already run in this call.
        using var transaction = await db.Database.BeginTransactionAsync();

        try
        {
            // Same window filter as InsertManyAsync; out-of-window records are skipped, and
            // existing rows with those keys are left untouched.
            var inWindow = things.Where(a => a.PickedAt > DateTimeOffset.Now - KeepWindow).ToList();

            foreach (var thing in inWindow)
            {
                // One command per record, each running both statements; three in-window records
                // mean three commands inside the transaction.
                await db.Database.ExecuteSqlRawAsync(upsertSQL, thing.PickSequenceGuid, thing.PickSequenceId,thing.PickRecordGuid,thing.EmployeeId,
                    dtofConverter.ConvertToProvider(thing.PickedAt),
                    thing.SequenceNumber);
            }

            await transaction.CommitAsync();
            await db.SaveChangesAsync();

            return true;
        }
        catch (Exception ex)
        {
            await transaction.RollbackAsync();
            logger.Error(ex);
            return false;
        }

    }

    public async Task<bool> DeleteAsync(IEnumerable<Guid> deletePKs)
    {
        // An empty key list returns success before the lock is taken or any SQL is built.
        if(deletePKs.Any() == false)
        {
            return true;
        }

        // Each key becomes a single-quoted upper-case GUID string, and the keys are joined by
        // commas; two keys yield two quoted literals, so the match is text equality against the
        // upper-case form.
        string pkPredicate = string.Join(",", deletePKs.Select(a => "'" + a.ToString().ToUpper() + "'").ToArray());

        string deleteSQL = @"
                                   Delete from [PickSequence]
                                   Where PickSequenceGuid in (" + pkPredicate + @")
                            ";

        using var mutexLock = await mutex.LockAsync();

        using ClientDataStoreContext db = new ClientDataStoreContext(fullPath);
        try
        {
            await db.Database.ExecuteSqlRawAsync(deleteSQL);
            await db.SaveChangesAsync();
            return true;
        }
        catch (Exception ex)
        {
            logger.Error(ex);
            return false;
        }
    }

    public async Task<DateTime?> GetBeginning()
    {
        using var mutexLock = await mutex.LockAsync();

        using ClientDataStoreContext db = new ClientDataStoreContext(fullPath);

        // AnyAsync runs first because MinAsync over an empty set of non-nullable values throws.
        if (await db.PickSequence.AsNoTracking().AnyAsync())
        {
            var minDate = await db.PickSequence.AsNoTracking().MinAsync(a => a.PickedAt);
            // DateTimeOffset.DateTime keeps the clock time and drops the offset, with no
            // conversion to UTC or local time.
            return minDate.DateTime;
        }
        else
        {
            return null;
        }

    }

    public async Task<IEnumerable<PickSequence>> GetPeriodAsync(DateTimeOffset start, DateTimeOffset end, int? employeeId = null)
    {
        // Half-open range: a record at exactly start is included and one at exactly end is
        // excluded, so adjacent periods 08:00–09:00 and 09:00–10:00 never return the same record.
        string traySQL = @"
                                Select *
                                From [PickSequence]
                                Where PickedAt >= {0} AND PickedAt < {1}
                           ";

        using var mutexLock = await mutex.LockAsync();

        using ClientDataStoreContext db = new ClientDataStoreContext(fullPath);

        var startVal = dtofConverter.ConvertToProvider(start);
        var endVal = dtofConverter.ConvertToProvider(end);

        var parms = new List<object>() { startVal, endVal };

        // The employee clause uses placeholder {2}, so it is appended only together with the third
        // parameter; the list and the numbering must grow in step.
        if (employeeId != null)
        {
            parms.Add(employeeId!);
            traySQL += "\n AND EmployeeId = {2}";
        }

        return await db.PickSequence.FromSqlRaw(traySQL, parms.ToArray()).AsNoTracking().ToArrayAsync();
    }

    public async Task<IEnumerable<PickSequence>> GetSinceAsync(DateTimeOffset since, int? employeeId = null)
    {
        string traySQL = @"
                                   Select *
                                   From [PickSequence]
                                   Where PickedAt >= {0}
                           ";

        using var mutexLock = await mutex.LockAsync();

        using ClientDataStoreContext db = new ClientDataStoreContext(fullPath);

        var sinceVal = dtofConverter.ConvertToProvider(since);

        var parms = new List<object>() { sinceVal };

        // Same pairing here: the employee id becomes parameter {1} only when it is supplied.
        if (employeeId != null)
        {
            parms.Add(employeeId!);
            traySQL += "\n AND EmployeeId = {1}";
        }

        return await db.PickSequence.FromSqlRaw(traySQL, parms.ToArray()).AsNoTracking().ToArrayAsync();
    }

    public async Task<bool> ClearOldAsync()
    {
        using var mutexLock = await mutex.LockAsync();

        using ClientDataStoreContext db = new ClientDataStoreContext(fullPath);
        try
        {
            // Strict less-than: a row exactly at the boundary survives this call.
            var olderThan = DateTimeOffset.Now - this.KeepWindow;

            var oldTrays = db.PickSequence.Where(a => a.PickedAt < olderThan);

            // RemoveRange enumerates the query, loading the matching rows into the context as
            // tracked deletions that SaveChangesAsync then applies.
            db.PickSequence.RemoveRange(oldTrays);

            await db.SaveChangesAsync();
            return true;
        }
        catch (Exception ex)
        {
            logger.Error(ex);
            return false;
        }
    }

    public async Task<DateTimeOffset?> GetSyncTimeAsync()
    {
        using var mutexLock = await mutex.LockAsync();

        using ClientDataStoreContext db = new ClientDataStoreContext(fullPath);
        var syncResult = await DbSyncHelper.GetSyncTimeAsync(db, syncEntryName);
        // A result with Success false becomes null; otherwise the stored time is returned.
        return syncResult.Success ? syncResult.Result : null;
    }

    public async Task SetSyncTimeAsync(DateTimeOffset time)
    {
        using var mutexLock = await mutex.LockAsync();

        using ClientDataStoreContext db = new ClientDataStoreContext(fullPath);
        await DbSyncHelper.SetSyncTimeAsync(db, time, syncEntryName);
    }


    public async Task<ResultMessage> ClearSyncInfo()
    {
        using var mutexLock = await mutex.LockAsync();

        using ClientDataStoreContext db = new ClientDataStoreContext(fullPath);
        // DbSyncHelper's result is passed back as is, with nothing logged here.
        return await DbSyncHelper.ClearSyncInfo(db, syncEntryName);
    }

    public async Task<long?> GetSyncVersionAsync()
    {

        using ClientDataStoreContext db = new ClientDataStoreContext(fullPath);
        var syncResult = await DbSyncHelper.GetSyncVersionAsync(db, syncEntryName);
        // As with the sync time, a result with Success false becomes null.
        return syncResult.Success ? syncResult.Result : null;

    }

    public async Task SetSyncVersionAsync(DateTimeOffset time, long version)
    {
        using var mutexLock = await mutex.LockAsync();

        using ClientDataStoreContext db = new ClientDataStoreContext(fullPath);
        // The time and version are stored together under syncEntryName.
        await DbSyncHelper.SetSyncVersionAsync(db, time, version, syncEntryName);
    }

}
