/*
 * Stores timesheet records in the client database and keeps the sync time and version for them.
 * Each call opens its own ClientDataStoreContext on fullPath, and most calls run under one
 * per-instance AsyncLock so this instance's writes and reads don't overlap. Bulk inserts, merges,
 * period queries and the age purge use raw SQL; their Timestamp arguments go through dtofConverter
 * so they match the stored binary form. Single deletes, DeleteManyAsync and ClearAsync go through
 * EF change tracking instead. Sync bookkeeping is handed to DbSyncHelper under the key
 * syncEntryName.
 */
using Microsoft.EntityFrameworkCore;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.EntityFrameworkCore.Storage;
using Microsoft.EntityFrameworkCore.Storage.ValueConversion;
using Nito.AsyncEx;
using Yummy.Client.DataStore;
using Yummy.Logging;
using Yummy.Picking;
using Yummy.Types;
using Yummy.Work;

namespace Yummy.Client.DataStore;

/// <summary>
/// Datastore for RawTimesheetRecord rows, keyed for updates and deletes by TimeSheetId. It also
/// owns a retention window used by ClearOldAsync.
/// </summary>
public class TimesheetDatastore : ISeriousDatastore<RawTimesheetRecord>, IMergeableDatastore<RawTimesheetRecord>, IBasicDatastore<RawTimesheetRecord>
{
    private readonly string fullPath;
    private readonly ILoggerFacade logger;
    /// <summary>
    /// Serialises async operations on this instance only; another TimesheetDatastore on the same
    /// path has its own lock.
    /// </summary>
    private readonly AsyncLock mutex = new AsyncLock();
    /// <summary>
    /// Key passed to every DbSyncHelper call, so this store's sync time and version are read and
    /// written under "timesheet".
    /// </summary>
    private const string syncEntryName = "timesheet";
    /// <summary>
    /// Turns a DateTimeOffset into the stored binary form that raw SQL parameters must use for Timestamp.
    /// </summary>
    private readonly DateTimeOffsetToBinaryConverter dtofConverter = new DateTimeOffsetToBinaryConverter();

    /// <summary>
    /// Age limit for ClearOldAsync: rows stamped earlier than now minus this span are deleted.
    /// </summary>
    public TimeSpan KeepWindow { get; private set; }

    public TimesheetDatastore(string path, ILoggerFacade logger, TimeSpan keepWindow)
    {
        this.fullPath = path;
        this.logger = logger;
        KeepWindow = keepWindow;
    }

    public async Task<IEnumerable<RawTimesheetRecord>> GetAllAsync()
    {
        using (ClientDataStoreContext db = new ClientDataStoreContext(fullPath))
        {
            // AsNoTracking returns detached copies, which suits a context that is disposed
            // straight after.
            return await db.TimeSheet.AsNoTracking().ToListAsync();
        }
    }

    public async Task InsertAsync(RawTimesheetRecord record)
    {
        using (await mutex.LockAsync())
        {
            using (ClientDataStoreContext db = new ClientDataStoreContext(fullPath))
            {
                // Unlike the raw-SQL paths, this goes through EF's mapping and has no catch, so a
                // failed save throws to the caller.
                db.Add(record);
                await db.SaveChangesAsync();
                return;
            }
        }
    }

    /// <summary>
    /// Inserts the whole batch in one transaction and returns false instead of throwing on failure.
    /// An empty batch commits nothing and returns true.
    /// </summary>
    public async Task<bool> InsertManyAsync(IEnumerable<RawTimesheetRecord> records)
    {
        using (await mutex.LockAsync())
        {
            using (ClientDataStoreContext db = new ClientDataStoreContext(fullPath))
            {
                using (IDbContextTransaction transaction = db.Database.BeginTransaction())
                {
                    try
                    {
                        foreach (RawTimesheetRecord f in records)
                        {
                            // Columns are listed explicitly, so the record's own SequenceId and
                            // TimeSheetId are written as given.
                            string sql = @"
                                    Insert into [TimeSheet](
                                        SequenceId, TimeSheetId, EmployeeId,
                                        Timestamp, StationName,ActivityId, 
                                        LunchTime, IsPiecemeal, LocationId)
                                    Values({0},{1},{2},{3},{4},{5},{6},{7},{8})
                               ";

                            // The numbered placeholders become SQL parameters, so the values are
                            // not spliced into the text.
                            await db.Database.ExecuteSqlRawAsync(sql,
                                f.SequenceId,
                                f.TimeSheetId,
                                f.EmployeeId,
                                dtofConverter.ConvertToProvider(f.Timestamp),
                                f.StationName,
                                f.ActivityId,
                                f.LunchTime,
                                f.IsPiecemeal,
                                f.LocationId);
                        }
                        await db.SaveChangesAsync();
                        await transaction.CommitAsync();
                    }
                    catch (Exception ex)
                    {
                        // If, say, the third of five inserts throws, rolling back also undoes the
                        // first two, so the batch is all or nothing.
                        await transaction.RollbackAsync();
                        logger.Error(ex);
                        return false;
                    }
                }
                await db.SaveChangesAsync();
            }

        }

        return true;
    }

    /// <summary>
    /// Upserts each record by TimeSheetId in one transaction; any failure rolls back the whole
    /// batch, is logged, and gives false.
    /// </summary>
    public async Task<bool> MergeAsync(IEnumerable<RawTimesheetRecord> records)
    {
        var ids = records.Select(a => a.TimeSheetId).ToArray();
        // Runs as two statements sharing parameters {0} to {8}. SQLite's changes() reports rows
        // touched by the preceding UPDATE. If TimeSheetId 42 exists, the update changes 1 row and
        // the insert's WHERE fails. If it doesn't, changes() is 0 and the row is inserted. SQLite
        // table names are case-insensitive, so [Timesheet] is the same table as [TimeSheet].
        string upsertSQL = @"
                                    Update [Timesheet]
                                        Set
                                            SequenceId = {1}
                                            , EmployeeId = {2}
                                            , Timestamp = {3}
                                            , StationName = {4}
                                            , ActivityId = {5}
                                            , LunchTime = {6}
                                            , IsPiecemeal = {7}
                                            , LocationId = {8}
                                        Where TimesheetId = {0};
                                    Insert into [Timesheet](
                                            TimeSheetId
                                            ,SequenceId
                                            , EmployeeId
                                            , Timestamp
                                            , StationName
                                            , ActivityId
                                            , LunchTime
                                            , IsPiecemeal
                                            , LocationId)
                                    Select {0},{1},{2},{3},{4},{5},{6},{7},{8}
                                    WHERE (Select Changes() = 0);
                               ";
        using (await mutex.LockAsync())
        {
            using (ClientDataStoreContext db = new ClientDataStoreContext(fullPath))
            {
                using (IDbContextTransaction transaction = db.Database.BeginTransaction())
                {
                    try
                    {
                        foreach (RawTimesheetRecord f in records)
                        {
                            // Arguments are in placeholder order, with TimeSheetId first to match
                            // {0} in both WHERE clauses.
                            await db.Database.ExecuteSqlRawAsync(upsertSQL
                                , f.TimeSheetId
                                , f.SequenceId
                                , f.EmployeeId
                                , dtofConverter.ConvertToProvider(f.Timestamp)
                                , f.StationName
                                , f.ActivityId
                                , f.LunchTime
                                , f.IsPiecemeal
                                , f.LocationId
                                );
                        }
                        await db.SaveChangesAsync();
                        await transaction.CommitAsync();
                    }
                    catch (Exception ex)
                    {
                        await transaction.RollbackAsync();
                        logger.Error(ex);
                        return false;
                    }
                }
            }
        }
        return true;
    }

    public async Task<bool> UpdateAsync(RawTimesheetRecord thing)
    {
        // Routes through MergeAsync, so updating a record that isn't stored inserts it rather than
        // failing.
        return await MergeAsync(new List<RawTimesheetRecord> { thing });
    }

    /// <summary>
    /// Matches on TimeSheetId only. A missing record is a no-op, and errors propagate to the
    /// caller.
    /// </summary>
    public async Task DeleteAsync(RawTimesheetRecord record)
    {
        using (await mutex.LockAsync())
        {
            using (ClientDataStoreContext db = new ClientDataStoreContext(fullPath))
            {
                var x = await db.TimeSheet
                    .Where(a => a.TimeSheetId == record.TimeSheetId)
                    .FirstOrDefaultAsync();

                if (x is not null)
                    db.Remove(x);

                await db.SaveChangesAsync();
                return;
            }
        }
    }

    /// <summary>
    /// Looks up each record with its own query but saves once, so all found rows are deleted in a
    /// single SaveChangesAsync. Ids not present are skipped.
    /// </summary>
    public async Task DeleteManyAsync(IEnumerable<RawTimesheetRecord> records)
    {
        using (await mutex.LockAsync())
        {
            using (ClientDataStoreContext db = new ClientDataStoreContext(fullPath))
            {
                foreach (RawTimesheetRecord record in records)
                {
                    var entry = await db.TimeSheet
                        .Where(a => a.TimeSheetId == record.TimeSheetId)
                        .FirstOrDefaultAsync();

                    if (entry is not null)
                        db.Remove(entry);
                }
                await db.SaveChangesAsync();
                return;
            }
        }
    }

    public async Task<bool> ClearAsync()
    {
        using (await mutex.LockAsync())
        {
            using (ClientDataStoreContext db = new ClientDataStoreContext(fullPath))
            {
                try
                {
                    // Loads every row so EF can mark each for removal; the one save then deletes
                    // them all.
                    var entries = await db.TimeSheet
                        .ToListAsync();
                    db.RemoveRange(entries);
                    await db.SaveChangesAsync();
                    return true;
                }
                catch (Exception ex)
                {
                    logger.Error(ex);
                    return false;
                }
            }
        }
    }

    /// <summary>
    /// Boolean wrapper over DeleteAsync: any exception is logged and turned into false.
    /// </summary>
    public async Task<bool> RemoveAsync(RawTimesheetRecord thing)
    {
        try
        {
            await this.DeleteAsync(thing);
            return true;
        }
        catch (Exception ex)
        {
            this.logger.Error(ex);
            return false;
        }
    }

    public async Task<IEnumerable<RawTimesheetRecord>?> GetSinceAsync(DateTimeOffset since, int? employeeId = null)
    {
        // The end bound is the clock at call time, so records stamped later than the call are left
        // out.
        return await GetPeriodAsync(since, DateTimeOffset.Now, employeeId);
    }

    /// <summary>
    /// Returns the records with start &lt;= Timestamp &lt;= end, optionally for one employee.
    /// Results are untracked arrays.
    /// </summary>
    public async Task<IEnumerable<RawTimesheetRecord>?> GetPeriodAsync(DateTimeOffset start, DateTimeOffset end, int? employeeId = null)
    {
        using (await mutex.LockAsync())
        {
            using (ClientDataStoreContext db = new ClientDataStoreContext(fullPath))
            {
                // Both ends are inclusive. Each end is passed in the stored binary form of Timestamp.
                string sql = @"
                Select *
                From [TimeSheet]
                Where Timestamp >= {0}
                and Timestamp <= {1}
                ";
                if (employeeId is not null)
                {
                    // The base SQL ends in whitespace, so appending the clause keeps valid syntax;
                    // e.g. employeeId 7 adds "and EmployeeId = 7" as a third parameter.
                    sql += "and EmployeeId = {2}";
                    return await db.TimeSheet
                        .FromSqlRaw(sql, dtofConverter.ConvertToProvider(start), dtofConverter.ConvertToProvider(end), employeeId.Value)
                        .AsNoTracking()
                        .ToArrayAsync();
                }
                return await db.TimeSheet
                    .FromSqlRaw(sql, dtofConverter.ConvertToProvider(start), dtofConverter.ConvertToProvider(end))
                    .AsNoTracking()
                    .ToArrayAsync();
            }
        }
    }

    public async Task<bool> ClearOldAsync()
    {
        var sql = @"
                                Delete from [Timesheet]
                                Where Timestamp < {0}
                       ";

        using (await mutex.LockAsync())
        {
            using (ClientDataStoreContext db = new ClientDataStoreContext(fullPath))
            {
                try
                {
                    // With a KeepWindow of 14 days, the cutoff is 14 days before this call; rows
                    // exactly at the cutoff are kept because the test is strict.
                    var dt = DateTimeOffset.Now - KeepWindow;
                    await db.Database.ExecuteSqlRawAsync(sql, dtofConverter.ConvertToProvider(dt));
                    await db.SaveChangesAsync();
                    return true;
                }
                catch (Exception e)
                {
                    logger.Error(e);
                }
                return false;
            }
        }
    }

    public async Task<DateTime?> GetBeginning()
    {
        using (await mutex.LockAsync())
        {
            using (ClientDataStoreContext db = new ClientDataStoreContext(fullPath))
            {
                // MinAsync over a non-nullable value throws on an empty sequence, so emptiness is
                // checked first and mapped to null.
                if (await db.TimeSheet.CountAsync() == 0)
                    return null;

                // .DateTime drops the offset and returns the clock time in the stored offset.
                return (await db.TimeSheet.MinAsync(a => a.Timestamp)).DateTime;

            }
        }
    }

    /// <summary>
    /// The datetime of the last data synced.
    /// </summary>
    public async Task<DateTimeOffset?> GetSyncTimeAsync()
    {
        using (await mutex.LockAsync())
        {
            using (ClientDataStoreContext db = new ClientDataStoreContext(fullPath))
            {
                var res = await DbSyncHelper.GetSyncTimeAsync(db, syncEntryName);
                // A failed read and a missing entry both come back as null.
                return res.Success ? res.Result : null;
            }
        }
    }

    public async Task SetSyncTimeAsync(DateTimeOffset time)
    {
        using (await mutex.LockAsync())
        {
            using (ClientDataStoreContext db = new ClientDataStoreContext(fullPath))
            {
                await DbSyncHelper.SetSyncTimeAsync(db, time, syncEntryName);
            }
        }
    }

    /// <summary>
    /// Delete all sync info associated with this datastore, and reset to defaults.
    /// </summary>
    public async Task<ResultMessage> ClearSyncInfo()
    {
        using (await mutex.LockAsync())
        using (ClientDataStoreContext db = new ClientDataStoreContext(fullPath))
        {
            return await DbSyncHelper.ClearSyncInfo(db, syncEntryName);
        }
    }

    /// <summary>
    /// The version of the last data synced.
    /// </summary>
    public async Task<long?> GetSyncVersionAsync()
    {
        using (ClientDataStoreContext db = new ClientDataStoreContext(fullPath))
        {
            var res = await DbSyncHelper.GetSyncVersionAsync(db, syncEntryName);
            // Same null mapping as GetSyncTimeAsync, for the stored version number.
            return res.Success ? res.Result : null;
        }
    }

    public async Task SetSyncVersionAsync(DateTimeOffset time, long version)
    {
        using (await mutex.LockAsync())
        {
            using (ClientDataStoreContext db = new ClientDataStoreContext(fullPath))
            {
                // Records the time and version together under this store's key.
                await DbSyncHelper.SetSyncVersionAsync(db, time, version, syncEntryName);
            }
        }
    }
}
