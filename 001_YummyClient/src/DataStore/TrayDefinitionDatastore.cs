/*
 * Stores tray definitions in the client database and keeps a sync time for them. Each call opens
 * its own ClientDataStoreContext on fullPath under a per-instance AsyncLock. Rows are cleared,
 * removed, inserted and updated through raw SQL keyed by Id, and read back untracked. Bulk insert
 * and clear run in explicit transactions, so they apply fully or not at all. Write paths catch
 * exceptions, log them and return false rather than throw. Sync time is read, written and cleared
 * through DbSyncHelper under the key syncEntryName.
 */
using Microsoft.EntityFrameworkCore;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Nito.AsyncEx;
using Yummy.Client.DataStore;
using Yummy.Logging;
using Yummy.Picking;
using Yummy.Types;

namespace Yummy.Client.DataStore
{
    /// <summary>
    /// Basic datastore for TrayDefinition rows, identified by Id. The class has no merge: inserts
    /// and updates are separate operations.
    /// </summary>
    public class TrayDefinitionDatastore : IBasicDatastore<TrayDefinition>
    {
        private readonly string fullPath;
        private readonly ILoggerFacade logger;
        /// <summary>
        /// Serialises this instance's operations; it does not coordinate with other instances
        /// opened on the same file.
        /// </summary>
        private AsyncLock mutex = new AsyncLock();
        /// <summary>
        /// Key under which DbSyncHelper keeps this store's sync time, separate from the timesheet
        /// store's "timesheet" entry.
        /// </summary>
        private const string syncEntryName = "trayDefinitions";

        public TrayDefinitionDatastore(string fullPath, ILoggerFacade logger)
        {
            this.fullPath = fullPath;
            this.logger = logger;
        }

        /// <summary>
        /// Deletes every tray definition in one transaction. On error the delete is rolled back,
        /// logged, and false is returned.
        /// </summary>
        public async Task<bool> ClearAsync()
        {
            using (await mutex.LockAsync())
            {
                using (ClientDataStoreContext db = new ClientDataStoreContext(fullPath))
                {
                    using (var transaction = db.Database.BeginTransaction())
                    {
                        try
                        {
                            var sql = @"
                                    Delete from TrayDefinition
                               ";

                            await db.Database.ExecuteSqlRawAsync(sql);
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

        /// <summary>
        /// Deletes by thing.Id only. The affected-row count is not checked, so an Id with no row
        /// still returns true.
        /// </summary>
        public async Task<bool> RemoveAsync(TrayDefinition thing)
        {
            using (await mutex.LockAsync())
            {
                using (ClientDataStoreContext db = new ClientDataStoreContext(fullPath))
                {
                    try
                    {
                        var sql = @"
                                    Delete from TrayDefinition
                                    Where Id = {0}
                               ";

                        await db.Database.ExecuteSqlRawAsync(sql, thing.Id);
                        await db.SaveChangesAsync();
                        return true;
                    }
                    catch (Exception ex)
                    {
                        logger.Error(ex);
                    }
                    return false;


                }
            }
        }

        public async Task<IEnumerable<TrayDefinition>> GetAllAsync()
        {
            using (await mutex.LockAsync())
            {
                using (ClientDataStoreContext db = new ClientDataStoreContext(fullPath))
                {
                    // Runs under the lock, and AsNoTracking hands back detached objects that
                    // outlive the disposed context.
                    return await db.TrayDefinition.AsNoTracking().ToListAsync();
                }
            }
        }

        /// <summary>
        /// All-or-nothing bulk insert: if any row fails, the rollback undoes earlier rows in the
        /// batch, the error is logged and false is returned. An empty input commits nothing and
        /// returns true.
        /// </summary>
        public async Task<bool> InsertManyAsync(IEnumerable<TrayDefinition> definitions)
        {
            using (await mutex.LockAsync())
            {
                using (ClientDataStoreContext db = new ClientDataStoreContext(fullPath))
                {
                    using (var transaction = db.Database.BeginTransaction())
                    {
                        try
                        {
                            foreach (TrayDefinition f in definitions)
                            {
                                // Id is written explicitly, so callers supply the key and a row
                                // keeps the Id it had at its source.
                                var sql = @"
                                    Insert into [TrayDefinition]( 
                                Id,RangeStart,RangeEnd,
                                IsRubbish,MaxWeight,Description,
                                EmptyWeight,PayslipDesc,PossibleTheftMinutes,
                                FruitWeight,TrayType,DivisionCode,
                                ContainerName, CanPayPerInner)
                                 Values({0},{1},{2},{3},{4},{5},{6},{7},{8},{9},{10},{11},{12},{13})
                               ";

                                // Argument order must match placeholders {0} to {13} in the column
                                // list above.
                                await db.Database.ExecuteSqlRawAsync(sql,
                                    f.Id,
                                    f.RangeStart,
                                    f.RangeEnd,
                                    f.IsRubbish,
                                    f.MaxWeight,
                                    f.Description,
                                    f.EmptyWeight,
                                    f.PayslipDesc,
                                    f.PossibleTheftMinutes,
                                    f.FruitWeight,
                                    f.TrayType,
                                    f.DivisionCode,
                                    f.ContainerName,
                                    f.CanPayPerInner);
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

        /// <summary>
        /// Overwrites every column except Id for the row with thing.Id. If no row has that Id,
        /// nothing changes and true is still returned; unlike the timesheet store, no row is
        /// inserted.
        /// </summary>
        public async Task<bool> UpdateAsync(TrayDefinition thing)
        {
            using (await mutex.LockAsync())
            {
                using (ClientDataStoreContext db = new ClientDataStoreContext(fullPath))
                {
                    try
                    {
                        var sql = @"
                                    Update [TrayDefinition]
                                    Set
                                        RangeStart = {1},
                                        RangeEnd = {2},
                                        IsRubbish = {3},
                                        MaxWeight = {4},
                                        Description = {5},
                                        EmptyWeight = {6},
                                        PayslipDesc = {7},
                                        PossibleTheftMinutes = {8},
                                        FruitWeight = {9},
                                        TrayType = {10},
                                        DivisionCode = {11},
                                        ContainerName = {12},
                                        CanPayPerInner = {13}
                                    Where Id = {0}
                               ";

                        // Id goes first because the WHERE clause uses {0}, while the SET clauses
                        // use {1} onward.
                        await db.Database.ExecuteSqlRawAsync(sql,
                            thing.Id,
                            thing.RangeStart,
                            thing.RangeEnd,
                            thing.IsRubbish,
                            thing.MaxWeight,
                            thing.Description,
                            thing.EmptyWeight,
                            thing.PayslipDesc,
                            thing.PossibleTheftMinutes,
                            thing.FruitWeight,
                            thing.TrayType,
                            thing.DivisionCode,
                            thing.ContainerName,
                            thing.CanPayPerInner);
                        await db.SaveChangesAsync();
                        return true;
                    }
                    catch (Exception ex)
                    {
                        logger.Error(ex);
                    }
                    return false;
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
                    // A failed lookup and a never-synced store both come back as null.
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
                    // Writes this store's sync time under the "trayDefinitions" key, inside the
                    // same lock as the data operations.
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
                // Returns DbSyncHelper's ResultMessage unchanged, so the caller sees whether
                // clearing the sync entry succeeded.
                return await DbSyncHelper.ClearSyncInfo(db, syncEntryName);
            }
        }
    }
}
