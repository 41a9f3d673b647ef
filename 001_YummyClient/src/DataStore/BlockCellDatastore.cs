/*
 * Keeps block cells in the local SQLite file, opening a fresh ClientDataStoreContext per call. One
 * AsyncLock per instance serialises the writes, the full reads and most sync-entry calls. Every
 * write goes through write, which runs the change and saves, then turns any exception into a
 * logged false. The period and since queries load all cells and filter them in memory with
 * YummyEffectiveDateUtil, matching versions by CellNumber; ClearOldAsync uses the same matching to
 * find expired versions. The sync time and version live in the Syncs row named by syncEntryName,
 * through DbSyncHelper.
 */
using Microsoft.EntityFrameworkCore;
using Nito.AsyncEx;
using Yummy.Agronomy;
using Yummy.Logging;
using Yummy.Types;

namespace Yummy.Client.DataStore
{
    /// <summary>
    /// The local store of block cells (the BlockCell table), with the same effective-date rules as
    /// the block row store: a cell version ends at its own expiry or at the next version with the
    /// same cell number.
    /// </summary>
    public class BlockCellDatastore : IRegularDatastore<BlockCell, int>, IMergeableDatastore<BlockCell>
    {
        private readonly string fullPath;
        private readonly ILoggerFacade logger;
        private readonly AsyncLock mutex = new AsyncLock();
        /// <summary>
        /// Key of this store's row in Syncs. Renaming it makes the next sync start from nothing,
        /// because the old row no longer matches.
        /// </summary>
        private const string syncEntryName = "blockcell";

        public BlockCellDatastore(string fullPath, ILoggerFacade logger, TimeSpan keepWindow)
        {
            this.fullPath = fullPath;
            this.logger = logger;
            KeepWindow = keepWindow;
        }

        /// <summary>
        /// How long past its end a cell version survives ClearOldAsync.
        /// </summary>
        public TimeSpan KeepWindow { get; private set; }

        public async Task<IEnumerable<BlockCell>> GetAllAsync()
        {
            using (await mutex.LockAsync())
            {
                using (var db = new ClientDataStoreContext(fullPath))
                {
                    // No tracking is needed, since the context is disposed before the caller uses
                    // the cells.
                    return await db.BlockCell.AsNoTracking().ToListAsync();
                }
            }
        }

        public Task<bool> InsertManyAsync(IEnumerable<BlockCell> things)
        {
            return write(db => db.BlockCell.AddRangeAsync(things));
        }

        public Task<bool> UpdateAsync(BlockCell thing)
        {
            // Update marks every column modified, keyed by CellId. If no row has that id,
            // SaveChanges affects nothing, EF throws a concurrency exception, and the result is
            // false.
            return write(db => { db.BlockCell.Update(thing); return Task.CompletedTask; });
        }

        public Task<bool> RemoveAsync(BlockCell thing)
        {
            // ExecuteDeleteAsync runs the DELETE at once, so the later SaveChangesAsync in write
            // has nothing left to save. Only the cell's CellId is used.
            return write(db => db.BlockCell.Where(a => a.CellId == thing.CellId).ExecuteDeleteAsync());
        }

        public Task<bool> ClearAsync()
        {
            return write(db => db.BlockCell.ExecuteDeleteAsync());
        }

        public Task<bool> DeleteAsync(IEnumerable<int> deletePKs)
        {
            // Materialised before the lock so the sequence is read once and sent as an IN list. An
            // empty list deletes nothing and gives true.
            var ids = deletePKs.ToArray();
            return write(db => db.BlockCell.Where(a => ids.Contains(a.CellId)).ExecuteDeleteAsync());
        }

        /// <summary>
        /// Updates the cells already stored and adds the others, all in one save.
        /// </summary>
        public Task<bool> MergeAsync(IEnumerable<BlockCell> things)
        {
            return write(async db =>
            {
                // Materialised so the same objects are both matched and tracked. For example,
                // incoming ids 4 and 5 with only 4 stored: 4 is updated and 5 is added. Two
                // incoming cells with one CellId make EF refuse to track both, so nothing is saved
                // and the result is false.
                var incoming = things.ToArray();
                var ids = incoming.Select(a => a.CellId).ToArray();
                var existing = await db.BlockCell.AsNoTracking().Where(a => ids.Contains(a.CellId)).Select(a => a.CellId).ToListAsync();
                db.BlockCell.UpdateRange(incoming.Where(a => existing.Contains(a.CellId)));
                await db.BlockCell.AddRangeAsync(incoming.Where(a => !existing.Contains(a.CellId)));
            });
        }

        public async Task<IEnumerable<BlockCell>> GetPeriodAsync(DateTimeOffset start, DateTimeOffset end, int? employeeId = null)
        {
            var all = await GetAllAsync();
            // Only the date part of each bound's clock time is used; the offset is dropped, so a
            // start with any time of day covers its whole day.
            return YummyEffectiveDateUtil.FindItemsActiveDuringPeriod(all, start.DateTime.Date, end.DateTime.Date,
                a => a.EffectiveDate, a => a.CellNumber, a => a.ExpiryDate).ToArray();
        }

        public async Task<IEnumerable<BlockCell>> GetSinceAsync(DateTimeOffset since, int? employeeId = null)
        {
            var all = await GetAllAsync();
            // As in GetPeriodAsync, only the date part of since's clock time counts.
            return YummyEffectiveDateUtil.FindItemsActiveSince(all, since.DateTime.Date,
                a => a.EffectiveDate, a => a.CellNumber, a => a.ExpiryDate).ToArray();
        }

        /// <summary>
        /// Deletes the versions that ended before now minus KeepWindow; open-ended versions stay.
        /// </summary>
        public async Task<bool> ClearOldAsync()
        {
            // Uses the local clock. With a KeepWindow of 30 days, a version whose matched end was
            // 31 days ago is deleted, while one that ended 10 days ago stays.
            var cutOff = DateTime.Now - KeepWindow;
            var all = await GetAllAsync();
            var old = YummyEffectiveDateUtil.MatchExpiryDates(all, a => a.EffectiveDate, a => a.CellNumber, a => a.ExpiryDate)
                .Where(a => a.expiryDate.HasValue && a.expiryDate < cutOff)
                .Select(a => a.item.CellId)
                .ToArray();
            // The ids are deleted in a separate locked write after GetAllAsync has released the
            // lock.
            return await DeleteAsync(old);
        }

        public async Task<DateTime?> GetBeginning()
        {
            using (var db = new ClientDataStoreContext(fullPath))
            {
                // Checked first because MinAsync throws on an empty table; an empty store gives
                // null. This read does not take the lock.
                if (!await db.BlockCell.AnyAsync()) { return null; }
                return await db.BlockCell.MinAsync(a => a.EffectiveDate);
            }
        }

        public async Task<DateTimeOffset?> GetSyncTimeAsync()
        {
            using (await mutex.LockAsync())
            {
                using (var db = new ClientDataStoreContext(fullPath))
                {
                    var tup = await DbSyncHelper.GetSyncTimeAsync(db, syncEntryName);
                    // A failed read and a missing Syncs row both come back as null.
                    return tup.Success ? tup.Result : default;
                }
            }
        }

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
        /// Runs without the lock, and a failed read gives null.
        /// </summary>
        public async Task<long?> GetSyncVersionAsync()
        {
            using (var db = new ClientDataStoreContext(fullPath))
            {
                var tup = await DbSyncHelper.GetSyncVersionAsync(db, syncEntryName);
                return tup.Success ? tup.Result : default;
            }
        }

        public async Task SetSyncVersionAsync(DateTimeOffset time, long version)
        {
            using (await mutex.LockAsync())
            {
                using (var db = new ClientDataStoreContext(fullPath))
                {
                    // Writes the time and the version together in one save.
                    await DbSyncHelper.SetSyncVersionAsync(db, time, version, syncEntryName);
                }
            }
        }

        /// <summary>
        /// Runs one change under the lock and saves it; a failure is logged and gives false.
        /// </summary>
        private async Task<bool> write(Func<ClientDataStoreContext, Task> change)
        {
            // AsyncLock is not reentrant, so a change passed in here must not call GetAllAsync or
            // any other locked method of this store, or it will wait forever.
            using (await mutex.LockAsync())
            {
                using (var db = new ClientDataStoreContext(fullPath))
                {
                    try
                    {
                        await change(db);
                        // Commits what the change staged (adds and updates). An exception from
                        // either step is caught below, and nothing staged is kept.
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
    }
}
