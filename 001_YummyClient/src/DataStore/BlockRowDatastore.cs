/*
 * Keeps BlockRow versions in a local database opened from fullPath, offering full reads, batch
 * inserts, updates, upserts and deletes. Every method here builds a new ClientDataStoreContext
 * inside one AsyncLock per instance, so calls on the same instance run one at a time. Writes other
 * than the insert are raw SQL against the BlockRow table keyed by RowId, with values bound by
 * position through ExecuteSqlRawAsync, and failures are logged and turned into false. Reads attach
 * the matching BlockCell records to each row before converting with ToReal.
 */
using Microsoft.EntityFrameworkCore;
using Nito.AsyncEx;
using Yummy.Types;
using Yummy.Agronomy;
using Yummy.Logging;

namespace Yummy.Client.DataStore
{
    public partial class BlockRowDatastore :  IRegularDatastore<BlockRow, int>, IMergeableDatastore<BlockRow>
    {
        private readonly string fullPath;
        private readonly ILoggerFacade logger;
        /// <summary>
        /// AsyncLock is not reentrant: a method holding it must not await another method of this
        /// class that also takes it, or it will wait forever.
        /// </summary>
        private readonly AsyncLock mutex = new AsyncLock();
        /// <summary>
        /// Key under which DbSyncHelper keeps this store's sync time and version.
        /// </summary>
        private const string syncEntryName = "blockrow";

        public BlockRowDatastore(string fullPath, ILoggerFacade logger, TimeSpan keepWindow)
        {
            this.fullPath = fullPath;
            this.logger = logger;
            KeepWindow = keepWindow;
        }

        /// <summary>
        /// How long ended versions are kept before ClearOldAsync may delete them; set only by the
        /// constructor.
        /// </summary>
        public TimeSpan KeepWindow { get; private set; }

        public async Task<IEnumerable<BlockRow>> GetAllAsync()
        {
            using (await mutex.LockAsync())
            {
                using (var db = new ClientDataStoreContext(fullPath))
                {
                    var rows = await db.BlockRow.AsNoTracking().ToListAsync();
                    // All cells are loaded and grouped by RowId; cells whose RowId matches no row
                    // are ignored, and rows with no cells are never passed to SetCells.
                    var cells = (await db.BlockCell.AsNoTracking().ToListAsync()).GroupBy(a => a.RowId).ToDictionary(a => a.Key, a => a.ToList());

                    foreach(var row in rows)
                    {
                        if (cells.TryGetValue(row.RowId, out var theseCells))
                        {
                            row.SetCells(theseCells);
                        }
                    }

                    return rows.Select(a => a.ToReal()).ToList();
                }
            }
        }

        public async Task<bool> InsertManyAsync(IEnumerable<BlockRow> things)
        {
            using (await mutex.LockAsync())
            {
                using (var db = new ClientDataStoreContext(fullPath))
                {
                    try
                    {
                        // Each BlockRow is mapped with BlockRowDto.FromReal and the batch is saved
                        // in one SaveChangesAsync, which wraps its writes in a transaction, so a
                        // duplicate or failing row leaves none of the batch stored and the call
                        // returns false.
                        var rows = things.Select(a => BlockRowDto.FromReal(a)).ToList();

                        await db.BlockRow.AddRangeAsync(rows);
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

        public async Task<bool> UpdateAsync(BlockRow thing)
        {
            // Placeholder numbers follow the argument order in the call below: {0} is RowId and
            // appears only in the WHERE clause, {1} to {9} map to the columns in listed order, so
            // a new column needs a placeholder and an argument in the same position.
            var updateSQL = $@"
                                   Update [BlockRow]
                                   Set
                                        [BlockId] = {{1}},
                                        [RowNumber] = {{2}},
                                        [RowName] = {{3}},
                                        [EffectiveDate] = {{4}},
                                        [ExpiryDate] = {{5}},
                                        [CultivarGuid] = {{6}},
                                        [Bay] ={{7}},
                                        [LengthM] = {{8}},
                                        [PlantCount] = {{9}}
                                   Where RowId = {{0}}
            ";

            using (await mutex.LockAsync())
            {
                using (var db = new ClientDataStoreContext(fullPath))
                {
                    try
                    {
                        // The affected-row count is not checked, so a RowId with no stored row
                        // still returns true.
                        var result = await db.Database.ExecuteSqlRawAsync(updateSQL, thing.RowId, thing.BlockId,
                                        thing.RowNumber, thing.RowName, thing.EffectiveDate, thing.ExpiryDate,
                                        thing.CultivarGuid, thing.Bay, thing.LengthM, thing.PlantCount);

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

        public async Task<bool> RemoveAsync(BlockRow thing)
        {
            var deleteSQL = $@"
                                   Delete from [BlockRow]
                                   Where RowId = {{0}}
            ";

            using (await mutex.LockAsync())
            {
                using (var db = new ClientDataStoreContext(fullPath))
                {
                    try
                    {
                        // Only the version with this exact RowId is removed; other versions of the
                        // same block row stay.
                        var result = await db.Database.ExecuteSqlRawAsync(deleteSQL, thing.RowId);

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

        public async Task<bool> ClearAsync()
        {
            var deleteSQL = $@"
                                   Delete from [BlockRow]
                            ";

            using (await mutex.LockAsync())
            {
                using (var db = new ClientDataStoreContext(fullPath))
                {
                    try
                    {
                        var result = await db.Database.ExecuteSqlRawAsync(deleteSQL);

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

        public async Task<bool> MergeAsync(IEnumerable<BlockRow> things)
        {
            // An upsert in two statements: the UPDATE changes the row with RowId {0} if present,
            // then Changes() gives the number of rows that statement changed, so the INSERT runs
            // only when it was zero, meaning no such row existed. Both statements share the same
            // ten positional arguments.
            var upsertSQL = $@"
                                   Update [BlockRow]
                                   Set
                                        [BlockId] = {{1}},
                                        [RowNumber] = {{2}},
                                        [RowName] = {{3}},
                                        [EffectiveDate] = {{4}},
                                        [ExpiryDate] = {{5}},
                                        [CultivarGuid] = {{6}},
                                        [Bay] ={{7}},
                                        [LengthM] = {{8}},
                                        [PlantCount] = {{9}}
                                   Where RowId = {{0}};
                                   Insert into [BlockRow](
                                         [RowId]
                                        ,[BlockId]
                                        ,[RowNumber]
                                        ,[RowName]
                                        ,[EffectiveDate]
                                        ,[ExpiryDate]  
                                        ,[CultivarGuid]
                                        ,[Bay]
                                        ,[LengthM]
                                        ,[PlantCount])
                                    Select {{0}},{{1}},{{2}},{{3}},{{4}},{{5}},{{6}},{{7}},{{8}},{{9}}
                                    WHERE (Select Changes() = 0);
            ";

            using (await mutex.LockAsync())
            {
                using (var db = new ClientDataStoreContext(fullPath))
                {
                    // One transaction covers every item, so on any failure the rollback below
                    // undoes the earlier upserts too and nothing of the batch is kept.
                    using var transaction = await db.Database.BeginTransactionAsync();
                    try
                    {
                        // An empty sequence commits an empty transaction and returns true.
                        foreach (var thing in things)
                        {
                            var result = await db.Database.ExecuteSqlRawAsync(upsertSQL, thing.RowId, thing.BlockId,
                                        thing.RowNumber, thing.RowName, thing.EffectiveDate, thing.ExpiryDate,
                                        thing.CultivarGuid, thing.Bay, thing.LengthM, thing.PlantCount);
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

        public async Task<bool> DeleteAsync(IEnumerable<int> deletePKs)
        {
            // An empty key list returns success without opening the database.
            if (!deletePKs.Any())
            {
                return true;
            }

            // Keys are formatted into the SQL as quoted, comma-joined text rather than bound as
            // parameters; keys 3 and 12 give '3','12' inside the IN list.
            var idString = string.Join(",", deletePKs.Select(a => "'" + a.ToString().ToUpper() + "'").ToArray());

            var deleteSQL = $@"
                                   Delete from [BlockRow]
                                   Where RowId in ({idString})
                            ";

            using (await mutex.LockAsync())
            {
                using (var db = new ClientDataStoreContext(fullPath))
                {
                    try
                    {
                        var result = await db.Database.ExecuteSqlRawAsync(deleteSQL);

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
