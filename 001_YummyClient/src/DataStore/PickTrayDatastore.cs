/*
 * Stores pick trays in a local database file and lets callers read, insert, merge, update and
 * delete them, either as whole rows or by time range and employee. Every method except
 * GetSyncVersionAsync first takes one shared async lock, then opens a fresh ClientDataStoreContext
 * on the same path for that call, so the lock decides the order in which calls reach the file.
 * Writes go through raw SQL with numbered placeholders. PickedAt values are first encoded by a
 * DateTimeOffset-to-binary converter. Bulk writes skip trays older than KeepWindow, and
 * ClearOldAsync removes them later. When a pick-record event arrives, ConsumeAsync builds tray
 * rows in a temporary table, fills in each empty weight, and copies the rows into PickTray.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Storage.ValueConversion;
using Nito.AsyncEx;
using Yummy.Logging;
using Yummy.Picking;
using Yummy.Types;

namespace Yummy.Client.DataStore
{
    /// <summary>
    /// The primary constructor's fullPath is passed to every context this class opens, and
    /// keepWindow becomes the starting value of KeepWindow.
    /// </summary>
    public class PickTrayDatastore(
          string fullPath, ILoggerFacade logger, TimeSpan keepWindow
    ) : IRegularDatastore<PickTray, Guid>
      , IAsyncMessageConsumer<PickRecordAddedEvent>
    {
        private readonly string fullPath = fullPath;
        private readonly ILoggerFacade logger = logger;

        /// <summary>
        /// Key under which DbSyncHelper saves and reads this store's sync time and version, so
        /// these values stay apart from other stores in the same database.
        /// </summary>
        private const string syncEntryName = "picktray";
        /// <summary>
        /// Encodes each PickedAt value and range bound given to raw SQL, so rows are written and
        /// compared in one stored form.
        /// </summary>
        private readonly DateTimeOffsetToBinaryConverter dtofConverter = new DateTimeOffsetToBinaryConverter();

        /// <summary>
        /// Serializes calls on this instance. A call waits here until the one before it has
        /// released its context, so two calls never work on the file at the same time through this
        /// object.
        /// </summary>
        private readonly AsyncLock mutex = new();

        /// <summary>
        /// Age limit for trays. InsertManyAsync and MergeAsync skip trays older than this, and
        /// ClearOldAsync deletes them.
        /// </summary>
        public TimeSpan KeepWindow { get; private set; } = keepWindow;

        /// <summary>
        /// Returns a snapshot of every row, untracked, since the context is disposed before the
        /// caller uses the list.
        /// </summary>
        public async Task<IEnumerable<PickTray>> GetAllAsync()
        {
            using (await mutex.LockAsync())
            {
                using (var db = new ClientDataStoreContext(fullPath))
                {
                    return await db.PickTray.AsNoTracking().ToListAsync();
                }
            }
        }

        /// <summary>
        /// Inserts only trays picked within KeepWindow, all in one transaction. Returns true when
        /// the loop finishes, even if some rows were skipped for a missing parent record; returns
        /// false after rolling back all inserts if any other error occurs.
        /// </summary>
        public async Task<bool> InsertManyAsync(IEnumerable<PickTray> things)
        {
            var insertSQL = $@"
                Insert into [PickTray]([PickTrayGuid],
                                       [PickTrayId],
                                       [PickRecordGuid],
                                       [EmployeeId],
                                       [PickedAt],
                                       [TrayNumber],
                                       [EmptyWeight])
                Select {{0}},{{1}},{{2}},{{3}},{{4}},{{5}},{{6}}
            ";

            using (await mutex.LockAsync())
            {
                using (var db = new ClientDataStoreContext(fullPath))
                {
                    using var transaction = await db.Database.BeginTransactionAsync();
                    try
                    {
                        // Example: with a seven-day KeepWindow and the clock at noon on day 10, a
                        // tray picked at noon on day 3 is not strictly later than the cutoff and
                        // is dropped.
                        var r = things.Where(a => a.PickedAt > DateTimeOffset.Now - KeepWindow).ToList();
                        // Each tray runs as its own statement, so one failing row can be logged
                        // and skipped while the rest continue in the same transaction.
                        foreach (var thing in r)
                        {
                            try
                            {
                                await db.Database.ExecuteSqlRawAsync(insertSQL,
                                        thing.PickTrayGuid,
                                        thing.PickTrayId,
                                        thing.PickRecordGuid,
                                        thing.EmployeeId,
                                        dtofConverter.ConvertToProvider(thing.PickedAt),
                                        thing.TrayNumber,
                                        thing.EmptyWeight
                                    );
                            }
                            catch (Microsoft.Data.Sqlite.SqliteException e) when (e.SqliteErrorCode == 19 && e.SqliteExtendedErrorCode == 787)
                            {
                                // Reached only for the foreign-key failure named in the message.
                                // The tray is left out, and other SQLite errors go to the outer
                                // catch and roll back the whole batch.
                                var msg = $"Foreign key constraint failed for tray {thing.PickTrayGuid} . " +
                                        $"Missing tray {thing.PickRecordGuid} picked at {thing.PickedAt} by id {thing.EmployeeId}";
                                logger.Error(msg);
                                logger.Error(e);
                            }
                        }

                        // Nothing is tracked in the context, so the commit is what makes the raw
                        // inserts permanent.
                        await transaction.CommitAsync();
                        await db.SaveChangesAsync();
                        return true;
                    }
                    catch (Exception ex)
                    {
                        // Undoes every row inserted earlier in this call, so a failed batch leaves
                        // the table as it was.
                        await transaction.RollbackAsync();
                        logger.Error(ex);
                        return false;
                    }
                }
            }
        }

        /// <summary>
        /// Overwrites every column of the row whose PickTrayGuid matches. If no row matches,
        /// nothing changes and the method still returns true, because the affected-row count is not
        /// checked.
        /// </summary>
        public async Task<bool> UpdateAsync(PickTray thing)
        {
            // Placeholder {0} is the key and appears only in the WHERE clause; the arguments below
            // follow the 0-to-6 numbering, not the order of the SET list.
            var updateSQL = $@"
                                   Update [PickTray]
                                   Set
                                        [PickTrayId] = {{1}},
                                        [PickRecordGuid] = {{2}},
                                        [EmployeeId] = {{3}},
                                        [PickedAt] = {{4}},
                                        [TrayNumber] = {{5}},
                                        [EmptyWeight] = {{6}}
                                   Where PickTrayGuid = {{0}}
            ";

            using (await mutex.LockAsync())
            {
                using (var db = new ClientDataStoreContext(fullPath))
                {
                    try
                    {
                        await db.Database.ExecuteSqlRawAsync(updateSQL,
                                thing.PickTrayGuid,
                                thing.PickTrayId,
                                thing.PickRecordGuid,
                                thing.EmployeeId,
                                dtofConverter.ConvertToProvider(thing.PickedAt),
                                thing.TrayNumber,
                                thing.EmptyWeight
                        );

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
        /// Deletes by PickTrayGuid alone, ignoring the tray's other fields. A missing row still
        /// returns true.
        /// </summary>
        public async Task<bool> RemoveAsync(PickTray thing)
        {
            var deleteSQL = $@"
                                   Delete from [PickTray]
                                   Where PickTrayGuid = {{0}}
            ";

            using (await mutex.LockAsync())
            {
                using (var db = new ClientDataStoreContext(fullPath))
                {
                    try
                    {
                        await db.Database.ExecuteSqlRawAsync(deleteSQL,
                                thing.PickTrayGuid
                        );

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
        /// Empties the PickTray table but leaves the sync time and version stored under
        /// syncEntryName unchanged; ClearSyncInfo resets those.
        /// </summary>
        public async Task<bool> ClearAsync()
        {
            var deleteSQL = $@"
                                   Delete from [PickTray]
                            ";

            using (await mutex.LockAsync())
            {
                using (var db = new ClientDataStoreContext(fullPath))
                {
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
            }
        }

        /// <summary>
        /// Upserts each tray picked within KeepWindow inside one transaction, with the same
        /// skip-on-foreign-key and rollback-on-other-error rules as InsertManyAsync.
        /// </summary>
        public async Task<bool> MergeAsync(IEnumerable<PickTray> things)
        {
            // Two statements per tray. Changes() gives the rows touched by the UPDATE just before
            // it, so the INSERT runs only when that was 0. Example: an existing key gets 1 changed
            // row, so no insert; a new key gets 0, so it is inserted.
            string upsertSQL = $@"
                                   Update [PickTray]
                                   Set
                                        [PickTrayId] = {{1}},
                                        [PickRecordGuid] = {{2}},
                                        [EmployeeId] = {{3}},
                                        [PickedAt] = {{4}},
                                        [TrayNumber] = {{5}},
                                        [EmptyWeight] = {{6}}
                                   Where PickTrayGuid = {{0}};
                                   Insert into [PickTray](
                                         [PickTrayGuid],
                                         [PickTrayId],
                                         [PickRecordGuid],
                                         [EmployeeId],
                                         [PickedAt],
                                         [TrayNumber],
                                         [EmptyWeight])
                                    Select {{0}},{{1}},{{2}},{{3}},{{4}},{{5}},{{6}}
                                    WHERE (Select Changes() = 0);
            ";

            // Filtering happens before the lock is taken, so the cutoff is based on the time of
            // the call, not on when the lock became free.
            var filtered = things.Where(a => a.PickedAt > DateTimeOffset.Now - KeepWindow).ToList();

            using (await mutex.LockAsync())
            {
                using (var db = new ClientDataStoreContext(fullPath))
                {
                    using var transaction = await db.Database.BeginTransactionAsync();
                    try
                    {
                        foreach (var thing in filtered)
                        {
                            try
                            {
                                await db.Database.ExecuteSqlRawAsync(upsertSQL,
                                    thing.PickTrayGuid,
                                    thing.PickTrayId,
                                    thing.PickRecordGuid,
                                    thing.EmployeeId,
                                    dtofConverter.ConvertToProvider(thing.PickedAt),
                                    thing.TrayNumber,
                                    thing.EmptyWeight
                                );
                            }
                            catch (Microsoft.Data.Sqlite.SqliteException e) when (e.SqliteErrorCode == 19 && e.SqliteExtendedErrorCode == 787)
                            {
                                var msg = $"Foreign key constraint failed for tray {thing.PickTrayGuid} . " +
                                              $"Missing tray {thing.PickRecordGuid} picked at {thing.PickedAt} by id {thing.EmployeeId}";
                                logger.Error(msg);
                                logger.Error(e);
                            }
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
            }
        }

        /// <summary>
        /// Deletes every row whose key is in deletePKs in a single statement. An empty sequence
        /// returns true without touching the database.
        /// </summary>
        public async Task<bool> DeleteAsync(IEnumerable<Guid> deletePKs)
        {
            if (!deletePKs.Any())
            {
                return true;
            }
            // Builds a literal SQL list from the keys. Example: two keys give ('AB…','CD…'). The
            // text is upper case, so only rows whose stored key equals that upper-case form match.
            var JSONpkList = $"({string.Join(",", deletePKs.Select(a => "'" + a.ToString().ToUpper() + "'").ToArray())})";
            var deleteSQL = $@"
                                   Delete from [PickTray]
                                   Where PickTrayGuid in {JSONpkList}
                            ";

            using (await mutex.LockAsync())
            {
                using (var db = new ClientDataStoreContext(fullPath))
                {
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
            }
        }

        /// <summary>
        /// Returns the earliest PickedAt as a DateTime, or null when the table is empty. The Any
        /// check comes first because MinAsync over no rows would fail, not return null.
        /// </summary>
        public async Task<DateTime?> GetBeginning()
        {
            using (await mutex.LockAsync())
            {
                using (var db = new ClientDataStoreContext(fullPath))
                {
                    var hasAny = await db.PickTray.AsNoTracking().AnyAsync();
                    if (hasAny)
                    {
                        var dto = await db.PickTray.AsNoTracking().MinAsync(a => a.PickedAt);
                        // DateTimeOffset.DateTime drops the offset and keeps the clock time as it
                        // was recorded in that offset.
                        return dto.DateTime;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Returns trays with start &lt;= PickedAt &lt; end, optionally for one employee. Both
        /// bounds are encoded with the same converter used on writes so they match the stored
        /// values.
        /// </summary>
        public async Task<IEnumerable<PickTray>> GetPeriodAsync(DateTimeOffset start, DateTimeOffset end, int? employeeId = null)
        {
            var traySQL = $@"
                                Select *
                                From [PickTray]
                                Where PickedAt >= {{0}} AND PickedAt < {{1}}
                           ";
            using (await mutex.LockAsync())
            {
                using (var db = new ClientDataStoreContext(fullPath))
                {
                    var sinceOffset = dtofConverter.ConvertToProvider(start);
                    var asOfOffset = dtofConverter.ConvertToProvider(end);

                    var bindings = new List<object>() { sinceOffset, asOfOffset };

                    if (employeeId != null)
                    {
                        bindings.Add(employeeId);
                        // The employee placeholder must be {2} because it is the third binding
                        // added after the two bounds; changing the bound count means renumbering
                        // this.
                        traySQL += "\n AND EmployeeId = {2}";
                    }

                    return await db.PickTray
                        .FromSqlRaw(traySQL, bindings.ToArray())
                        .AsNoTracking()
                        .ToArrayAsync();
                }
            }
        }

        /// <summary>
        /// Returns trays picked at or after since, with no upper limit, optionally for one
        /// employee.
        /// </summary>
        public async Task<IEnumerable<PickTray>> GetSinceAsync(DateTimeOffset since, int? employeeId = null)
        {
            var traySQL = $@"
                                   Select *
                                   From [PickTray]
                                   Where PickedAt >= {{0}}
                           ";
            using (await mutex.LockAsync())
            {
                using (var db = new ClientDataStoreContext(fullPath))
                {
                    var sinceOffset = dtofConverter.ConvertToProvider(since);

                    var bindings = new List<object>() { sinceOffset };

                    if (employeeId != null)
                    {
                        bindings.Add(employeeId);
                        // Here the employee is the second binding, so its placeholder is {1},
                        // unlike in GetPeriodAsync.
                        traySQL += "\n AND EmployeeId = {1}";
                    }

                    return await db.PickTray
                        .FromSqlRaw(traySQL, bindings.ToArray())
                        .AsNoTracking()
                        .ToArrayAsync();
                }
            }

        }

        /// <summary>
        /// Deletes trays picked strictly before now minus KeepWindow. The matching rows are loaded
        /// and removed through the change tracker, so SaveChangesAsync is the step that deletes
        /// them.
        /// </summary>
        public async Task<bool> ClearOldAsync()
        {
            using (await mutex.LockAsync())
            {
                using (var db = new ClientDataStoreContext(fullPath))
                {
                    try
                    {
                        var olderThan = DateTimeOffset.Now - KeepWindow;
                        var toDelete = db.PickTray.Where(a => a.PickedAt < olderThan);
                        db.PickTray.RemoveRange(toDelete);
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
        /// Reads the last sync time for this store, returning null when DbSyncHelper does not
        /// report success.
        /// </summary>
        public async Task<DateTimeOffset?> GetSyncTimeAsync()
        {
            using (await mutex.LockAsync())
            {
                using (var db = new ClientDataStoreContext(fullPath))
                {
                    var t = await DbSyncHelper.GetSyncTimeAsync(db, syncEntryName);

                    return t.Success ? t.Result : default(DateTimeOffset?);
                }
            }
        }

        /// <summary>
        /// Records the sync time for this store under syncEntryName.
        /// </summary>
        public async Task SetSyncTimeAsync(DateTimeOffset time)
        {
            using (await mutex.LockAsync())
            {
                using (var db = new ClientDataStoreContext(fullPath))
                {
                    await DbSyncHelper.SetSyncTimeAsync(db, time, syncEntryName);
                }
            }
        }
        /// <summary>
        /// Records the sync time together with a version number for this store.
        /// </summary>
        public async Task SetSyncVersionAsync(DateTimeOffset time, long version)
        {
            using (await mutex.LockAsync())
            {
                using (var db = new ClientDataStoreContext(fullPath))
                {
                    await DbSyncHelper.SetSyncVersionAsync(db, time, version, syncEntryName);
                }
            }
        }

        /// <summary>
        /// Clears the stored sync data for this store and returns DbSyncHelper's result message to
        /// the caller.
        /// </summary>
        public async Task<ResultMessage> ClearSyncInfo()
        {
            using (await mutex.LockAsync())
            {
                using (var db = new ClientDataStoreContext(fullPath))
                {
                    return await DbSyncHelper.ClearSyncInfo(db, syncEntryName);
                }
            }
        }

        /// <summary>
        /// Reads the stored sync version, returning null when the helper does not report success.
        /// This is the one method that opens its context without first taking the mutex.
        /// </summary>
        public async Task<long?> GetSyncVersionAsync()
        {

            using var db = new ClientDataStoreContext(fullPath);
            {
                var t = await DbSyncHelper.GetSyncVersionAsync(db, syncEntryName);
                return t.Success ? t.Result : default(long?);
            }
        }

        /// <summary>
        /// Turns one pick-record event into PickTray rows inside a single transaction, using a
        /// temporary trayInfo table. Unlike the other writers it rethrows after rolling back, so
        /// the message consumer sees the failure.
        /// </summary>
        public async Task ConsumeAsync(IEnvelope<PickRecordAddedEvent> message)
        {
            // Dropping first clears any trayInfo table still open on this connection, so the
            // CREATE below does not hit an existing table.
            var dropTempTablesSql = $@"
                drop table if exists trayInfo;
            ";
            var createTempTablesSql = $@"
                Create temporary table trayInfo
                ( 
                  PickTrayGuid uniqueidentifier,
                  PickRecordGuid uniqueidentifier,
                  EmployeeId INT,
                  PickedAt Datetimeoffset(7),
                  TrayNumber int,
                  EmptyWeight real,
                  BlockId INT,
                  RowId INT,
                  CellId INT
                );
            ";
            // EmptyWeight is not inserted here, so it starts as null and is filled in only by the
            // update that follows.
            var insertValuesSql = $@"
                 Insert into trayInfo(PickTrayGuid, PickRecordGuid, EmployeeId, PickedAt, TrayNumber, BlockId, RowId, CellId)
                 Values({{0}},{{1}},{{2}},{{3}},{{4}},{{5}},{{6}},{{7}});
            ";
            // For each staged tray, takes EmptyWeight from one TrayDefinition whose range contains
            // TrayNumber. A definition whose DivisionCode matches the cultivar's division ranks
            // first; the cultivar comes from the cell, else the row, else the block. Next come
            // definitions with no DivisionCode, then the rest. If no range matches, EmptyWeight
            // stays null.
            var setTrayPropertiesSql = $@"
                Update trayInfo as i
                Set EmptyWeight = ( Select EmptyWeight
                          		From 
                          			(
                          			     Select EmptyWeight
                          			     , case
                          			       when d1.DivisionCode = 
                          			       (
                          			         Select c.DivisionCode
                          			         FROM Block b
                                             left join BlockRow br on br.BlockId = b.BlockId and br.RowId = i.RowId
                                             left join BlockCell bc on bc.RowId = br.RowId and bc.CellId = i.CellId
                          			         left join Cultivar c on c.CultivarId = coalesce(bc.CultivarGuid, br.CultivarGuid, b.CultivarGuid)
                          			         Where b.BlockId = i.BlockId 
                          			         Limit 1
                          			       ) then 0
                          			       when d1.DivisionCode is null then 1
                          			       else 2
                          			     end as sortorder
                          			    from TrayDefinition d1
                          			    where d1.RangeStart <= TrayNumber and TrayNumber <= d1.RangeEnd
                          			    order by sortorder asc
                          			    Limit 1
                          			));
            ";

            // Copies the staged rows into PickTray. PickTrayId is not among the listed columns, so
            // it gets the table's default.
            var insertSql = $@"  
                Insert into PickTray(
                  PickTrayGuid,
                  PickRecordGuid,
                  EmployeeId,
                  PickedAt,
                  TrayNumber,
                  EmptyWeight
                 )
                 Select PickTrayGuid, PickRecordGuid, EmployeeId,
                        PickedAt, TrayNumber,
                        EmptyWeight
                From trayInfo i
            ";


            // Every tray in this event gets the event's PickedAt, not a time of its own.
            var ev = message.TBody;
            using (await mutex.LockAsync())
            {
                using (var db = new ClientDataStoreContext(fullPath))
                {
                    using var transaction = await db.Database.BeginTransactionAsync();
                    try
                    {
                        await db.Database.ExecuteSqlRawAsync(dropTempTablesSql);
                        await db.Database.ExecuteSqlRawAsync(createTempTablesSql);

                        // Only containers with at least one tray whose first item differs from the
                        // container's UnitId are staged; other containers add no rows.
                        foreach (var container in ev.Containers)
                        {
                            // if some trays have non-default units
                            if (container.Trays.Any() && container.Trays.Any(a => a.Item1 != container.UnitId))
                            {
                                foreach ((int trayNum, Guid trayGuid) in container.Trays)
                                {
                                    // insert into tray, using ev.PickedAt as PickedAt
                                    await db.Database.ExecuteSqlRawAsync(insertValuesSql,
                                        trayGuid,
                                        container.PickRecordGuid,
                                        container.EmployeeId,
                                        dtofConverter.ConvertToProvider(ev.PickedAt),
                                        trayNum,
                                        container.BlockId,
                                        container.RowId,
                                        container.CellId
                                    );
                                }
                            }
                        }

                        // set EmptyWeight
                        await db.Database.ExecuteSqlRawAsync(setTrayPropertiesSql);

                        // then insert into PickTray
                        await db.Database.ExecuteSqlRawAsync(insertSql);

                        // Drops the temporary table before committing, so no staged rows are left
                        // for the next event.
                        await db.Database.ExecuteSqlRawAsync(dropTempTablesSql);

                        await transaction.CommitAsync();
                        await db.SaveChangesAsync();
                    }
                    catch (Exception ex)
                    {
                        // Rolls back the staged and inserted rows so a failed event leaves
                        // PickTray unchanged before the exception goes back to the caller.
                        await transaction.RollbackAsync();
                        logger.Error(ex);
                        throw;
                    }
                }
            }
        }
    }
}
