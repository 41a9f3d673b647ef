/*
 * Keeps agricultural block records in a local database at three levels: blocks, the rows of each
 * block and the cells of each row, each level with effective and expiry dates. Every public
 * operation opens its own short-lived ClientDataStoreContext on fullPath, and most first await a
 * shared AsyncLock, so those operations on one instance run one at a time. Writes use raw SQL on
 * the Block table or EF AddRange; any exception is logged and reported as false rather than
 * thrown. Reads fetch the three levels, group cells by RowId and rows by BlockId, attach them with
 * SetCells and SetRows, then convert each BlockDto with ToReal. The date-window reads and the
 * purge share a subquery that treats a version as expiring when the next version with the same key
 * becomes effective. Sync time and version bookkeeping go to DbSyncHelper under the entry name
 * held in syncEntryName.
 */
using Microsoft.EntityFrameworkCore;
using Nito.AsyncEx;
using System.Linq;
using Yummy.Agronomy;
using Yummy.Logging;
using Yummy.Types;


namespace Yummy.Client.DataStore
{
    /// <summary>
    /// Implements IRegularDatastore for Block with int keys; the key is BlockId, which DeleteAsync
    /// takes as its input and which the per-block SQL filters on.
    /// </summary>
    public class BlockDatastore : IRegularDatastore<Block, int>
    {
        /// <summary>
        /// Key under which DbSyncHelper stores and reads this store's sync time and version, so
        /// every sync method here addresses the same entry.
        /// </summary>
        const string syncEntryName = "block";
        /// <summary>
        /// Database path handed to every ClientDataStoreContext this class creates; no context is
        /// kept between calls.
        /// </summary>
        private readonly string fullPath;
        /// <summary>
        /// Receives the exception whenever a write fails, just before the method returns false.
        /// </summary>
        private readonly ILoggerFacade logger;
        /// <summary>
        /// Awaited at the start of most operations; each using block holds it until the inner
        /// context has been disposed, so one locked operation finishes completely before the next
        /// starts.
        /// </summary>
        private readonly AsyncLock mutex = new AsyncLock();

        /// <summary>
        /// keepWindow only matters to ClearOldAsync, which deletes versions that expired further
        /// back than now minus this span.
        /// </summary>
        public BlockDatastore(string fullPath, ILoggerFacade logger, TimeSpan keepWindow)
        {
            this.fullPath = fullPath;
            this.logger = logger;
            KeepWindow = keepWindow;
        }
        public TimeSpan KeepWindow { get; private set; }

        /// <summary>
        /// Get all data from the database as Blocks including children
        /// </summary>
        public async Task<IEnumerable<Block>> GetAllAsync()
        {
            // Held across all three table reads, so no other locked operation of this instance can
            // change the tables between them.
            using (await mutex.LockAsync())
            {
                using (ClientDataStoreContext db = new ClientDataStoreContext(fullPath))
                {
                    //Basic manual joins in code instead of using database directly feels dumb
                    //You're gonna do that behind-the-scenes, which are probably going to be less efficient)
                    //I tried to do it via EF as childrens but that was possibly less efficient AND fraught with misery
                    List<BlockDto> blocks = await db.Block.AsNoTracking().ToListAsync();
                    // All three tables are read in full without tracking, because the entities are
                    // only converted and returned, never saved through this context.
                    List<BlockRowDto> rows = await db.BlockRow.AsNoTracking().ToListAsync();
                    // Cells keyed by RowId; for example, cells with RowId 5, 5 and 9 give {5: two
                    // cells, 9: one cell}. A cell whose RowId matches no loaded row is never
                    // attached.
                    Dictionary<int, List<BlockCell>> cellsGrouped =
                        (await db.BlockCell.AsNoTracking().ToListAsync())
                            .GroupBy(a => a.RowId)
                            .ToDictionary(a => a.Key, a => a.ToList());

                    // Rows that have no entry in the grouping skip SetCells and keep whatever cell
                    // collection BlockRowDto starts with.
                    foreach (BlockRowDto row in rows)
                    {
                        List<BlockCell> blockCells;
                        if (cellsGrouped.TryGetValue(row.RowId, out blockCells))
                        {
                            row.SetCells(blockCells);
                        }
                    }

                    // The same grouping one level up: rows keyed by BlockId, then attached to
                    // their blocks. Blocks with no rows skip SetRows.
                    Dictionary<int, List<BlockRowDto>> rowsGrouped =
                        rows
                            .GroupBy(a => a.BlockId)
                            .ToDictionary(a => a.Key, a => a.ToList());

                    foreach (BlockDto block in blocks)
                    {
                        List<BlockRowDto> blockRows;
                        if (rowsGrouped.TryGetValue(block.BlockId, out blockRows))
                        {
                            block.SetRows(blockRows);
                        }
                    }

                    // ToList forces ToReal to run here, while the context is open and the lock is
                    // held, instead of lazily after the method returns.
                    return blocks.Select(a => a.ToReal()).ToList();
                }
            }
        }

        /// <summary>
        /// Insert multiple records, fails if they already exist
        /// </summary>
        public async Task<bool> InsertManyAsync(IEnumerable<Block> things)
        {
            using (await mutex.LockAsync())
            {
                using (ClientDataStoreContext db = new ClientDataStoreContext(fullPath))
                {
                    try
                    {
                        // All DTOs are built before anything is added, so a conversion failure
                        // adds nothing. The whole batch is then written by the single
                        // SaveChangesAsync.
                        List<BlockDto> dtos = things.Select(a => BlockDto.FromReal(a)).ToList();
                        await db.Block.AddRangeAsync(dtos);
                        // A duplicate BlockId, whether already stored or repeated within the
                        // batch, makes the add or the save throw; the catch logs it and returns
                        // false.
                        await db.SaveChangesAsync();
                        return true;
                    }
                    catch (Exception e)
                    {
                        logger.Error(e);
                        return false;
                    }
                }
            }
        }

        /// <summary>
        /// Update a single thing, update assumes it already exists
        /// </summary>
        public async Task<bool> UpdateAsync(Block thing)
        {
            // Placeholders are positional: {0} is the first argument, BlockId, even though it
            // appears last in the text. EF sends each value as a parameter, so the argument order
            // below must match these numbers exactly.
            const string updateSQL = @"
                                   Update [Block]
                                   Set
                                        [FieldNumber] = {1},
                                        [Name] = {2},
                                        [EffectiveDate] = {3},
                                        [ExpiryDate] = {4},
                                        [LocationId] = {5},
                                        [CultivarGuid] = {6},
                                        [PlantCount] = {7},
                                        [PlantedAt] = {8},
                                        [GrowerId] = {9},
                                        [Area] = {10}
                                    Where BlockId = {0}
            ";

            using (await mutex.LockAsync())
            {
                using (ClientDataStoreContext db = new ClientDataStoreContext(fullPath))
                {
                    try
                    {
                        // The affected-row count is discarded, so an id that matches no row still
                        // ends in true.
                        await db.Database.ExecuteSqlRawAsync(updateSQL,
                            thing.BlockId,
                            thing.FieldNumber,
                            thing.Name,
                            thing.EffectiveDate,
                            thing.ExpiryDate,
                            thing.LocationId,
                            thing.CultivarGuid,
                            thing.PlantCount,
                            thing.PlantedAt,
                            thing.GrowerId,
                            thing.Area);

                        // Nothing is tracked by this context, because the raw statement already
                        // ran when ExecuteSqlRawAsync completed.
                        await db.SaveChangesAsync();
                        return true;
                    }
                    catch (Exception e)
                    {
                        logger.Error(e);
                        return false;
                    }
                }
            }
        }

        /// <summary>
        /// Remove the thing and all of its children, if they aren't in the db already then don't care
        /// </summary>
        public async Task<bool> RemoveAsync(Block thing)
        {
            // When BlockId is absent the statement simply deletes zero rows without error, which
            // is how a missing block still returns true.
            const string deleteSQL = @"
                                   Delete from [Block]
                                   Where BlockId = {0}
            ";
            using (await mutex.LockAsync())
            {
                using (ClientDataStoreContext db = new ClientDataStoreContext(fullPath))
                {
                    try
                    {
                        //1 sql statement to force cascade delete on children tables
                        await db.Database.ExecuteSqlRawAsync(deleteSQL, thing.BlockId);
                        await db.SaveChangesAsync();
                        return true;
                    }
                    catch (Exception e)
                    {
                        logger.Error(e);
                        return false;
                    }
                }
            }
        }

        /// <summary>
        /// Remove EVERYTHING from the datastore AND all its children
        /// </summary>
        public async Task<bool> ClearAsync()
        {
            // No WHERE clause: every block row is deleted in one statement.
            const string deleteSQL = @"
                                   Delete from [Block]
                            ";
            using (await mutex.LockAsync())
            {
                using (ClientDataStoreContext db = new ClientDataStoreContext(fullPath))
                {
                    try
                    {
                        //1 sql statement to force cascade delete on children tables
                        await db.Database.ExecuteSqlRawAsync(deleteSQL);
                        await db.SaveChangesAsync();
                        return true;
                    }
                    catch (Exception e)
                    {
                        logger.Error(e);
                        return false;
                    }
                }
            }
        }

        /// <summary>
        /// Merge the provided entities into the database (so insert if they don't exist and update if they do)
        /// </summary>
        public async Task<bool> MergeAsync(IEnumerable<Block> things)
        {
            // Two statements run per block: the UPDATE, then an INSERT guarded by changes(), which
            // reports how many rows the previous statement modified. For BlockId 42 already
            // stored, the update changes one row, so changes() = 0 is false and nothing is
            // inserted. For an unknown id the update changes zero rows, and the SELECT yields one
            // row to insert. Both statements share the same eleven positional parameters.
            const string upsertSQL = @"
                                   Update [Block]
                                   Set
                                        [FieldNumber] = {1},
                                        [Name] = {2},
                                        [EffectiveDate] = {3},
                                        [ExpiryDate] = {4},
                                        [LocationId] = {5},
                                        [CultivarGuid] = {6},
                                        [PlantCount] = {7},
                                        [PlantedAt] = {8},
                                        [GrowerId] = {9},
                                        [Area] = {10}
                                    Where BlockId = {0};
                                    Insert into [Block](
                                         [BlockId]
                                        ,[FieldNumber]
                                        ,[Name]
                                        ,[EffectiveDate]
                                        ,[ExpiryDate]  
                                        ,[LocationId]  
                                        ,[CultivarGuid] 
                                        ,[PlantCount]  
                                        ,[PlantedAt] 
                                        ,[GrowerId] 
                                        ,[Area])
                                    Select {0},{1},{2},{3},{4},{5},{6},{7},{8},{9},{10}
                                    WHERE (Select Changes() = 0);
            ";


            using (await mutex.LockAsync())
            {
                using (ClientDataStoreContext db = new ClientDataStoreContext(fullPath))
                {
                    // One explicit transaction spans the whole batch, so a failure on any block
                    // also rolls back the blocks merged before it.
                    using (var transaction = await db.Database.BeginTransactionAsync())
                    {
                        try
                        {
                            // An empty sequence runs no statements and still commits and returns
                            // true.
                            foreach (Block thing in things)
                            {
                                //1 upsert sql for Blocks
                                await db.Database.ExecuteSqlRawAsync(upsertSQL,
                                    thing.BlockId,
                                    thing.FieldNumber,
                                    thing.Name,
                                    thing.EffectiveDate,
                                    thing.ExpiryDate,
                                    thing.LocationId,
                                    thing.CultivarGuid,
                                    thing.PlantCount,
                                    thing.PlantedAt,
                                    thing.GrowerId,
                                    thing.Area);
                            }

                            // The commit comes before SaveChangesAsync; that save has no tracked
                            // entities, so the merged rows are in place once the commit returns.
                            await transaction.CommitAsync();
                            await db.SaveChangesAsync();
                            return true;
                        }
                        catch (Exception ex)
                        {
                            // Undoes every upsert this call executed before the exception is
                            // logged.
                            await transaction.RollbackAsync();
                            logger.Error(ex);
                            return false;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Delete based on the PKs
        /// </summary>
        public async Task<bool> DeleteAsync(IEnumerable<int> deletePKs)
        {
            // An empty key list returns true without taking the lock or opening the database.
            if (!deletePKs.Any())
            {
                return true;
            }
            // Keys become a quoted, comma-separated list; for example, [3, 8] gives '3','8', and
            // the statement becomes BlockId in ('3','8').
            string idsString = string.Join(",", deletePKs.Select(a => "'" + a.ToString().ToUpper() + "'").ToArray());

            // The list is inserted by ordinary string interpolation, so ExecuteSqlRawAsync
            // receives finished SQL with no separate arguments.
            string deleteSQL = $@"
                                   Delete from [Block]
                                   Where BlockId in ({idsString})
                            ";
            using (await mutex.LockAsync())
            {
                using (ClientDataStoreContext db = new ClientDataStoreContext(fullPath))
                {
                    try
                    {
                        //1 sql statement to force cascade delete on children tables
                        await db.Database.ExecuteSqlRawAsync(deleteSQL);
                        await db.SaveChangesAsync();
                        return true;
                    }
                    catch (Exception e)
                    {
                        logger.Error(e);
                        return false;
                    }
                }
            }
        }
        /// <summary>
        /// Returns the blocks, rows and cells whose validity overlaps the window from start to end,
        /// with cells attached to their rows and rows attached to their blocks.
        /// </summary>
        public async Task<IEnumerable<Block>> GetPeriodAsync(DateTimeOffset start, DateTimeOffset end, int? employeeId = null)
        {
            // Doubled braces in the interpolated string leave literal {0} and {1}, which
            // FromSqlRaw sends as the start and end parameters. ExpiryDateCalc is the explicit
            // ExpiryDate or, when that is null, the EffectiveDate of the next version with the
            // same FieldNumber. With start day 10 and end day 20: a version effective on day 15
            // passes the first test, and one effective on day 5 and superseded on day 12 passes
            // the second. One effective on day 5 and superseded on day 8, or one effective on day
            // 20 or 25, is excluded.
            string blockSQL = $@"
                                   Select *
                                   From [Block]
                                   Where BlockId in
                                   (
                                       Select BlockId from
                                       (
                                             Select BlockId, -- Magic below effectively works as an outer join normally would
                                                    Coalesce(a.ExpiryDate,
                                                    (
                                                        Select b.EffectiveDate
                                                        From [Block] b
                                                        Where a.FieldNumber = b.FieldNumber and b.EffectiveDate > a.EffectiveDate
                                                        Order by b.EffectiveDate
                                                        LIMIT 1
                                                    )) as ExpiryDateCalc
                                             From [Block] a
                                             -- Effective date within the interval or effective date before the interval and expiry inside/after the interval
                                             Where (EffectiveDate >= {{0}} and EffectiveDate < {{1}}) OR
                                                   (EffectiveDate <= {{0}} AND (ExpiryDateCalc is null or ExpiryDateCalc > {{0}}))
                                        ) as blockIds
                                   )
                            ";

            // @blockIds is not a database parameter; it is replaced below with the quoted ids from
            // the block query, so rows are fetched only for blocks that passed the window. A row's
            // successor must share both BlockId and RowNumber, so row versions are tracked per
            // block.
            string rowSQL = $@"
                                   Select *
                                   From [BlockRow]
                                   Where BlockId in (@blockIds) AND RowId in
                                   (
                                       Select RowId from
                                       (
                                             Select RowId, -- Magic below effectively works as an outer join normally would
                                                    Coalesce(a.ExpiryDate, (
                                                        Select b.EffectiveDate
                                                        From [BlockRow] b
                                                        Where a.BlockId = b.BlockId and a.RowNumber = b.RowNumber and b.EffectiveDate > a.EffectiveDate
                                                        Order by b.EffectiveDate
                                                        LIMIT 1
                                                    )) as ExpiryDateCalc
                                             From [BlockRow] a
                                             -- Effective date within the interval or effective date before the interval and expiry inside/after the interval
                                             Where (EffectiveDate >= {{0}} and EffectiveDate < {{1}}) OR
                                                   (EffectiveDate <= {{0}} AND (ExpiryDateCalc is null or ExpiryDateCalc > {{0}}))
                                        ) as rowIds
                                   )
                          ";

            // The same shape one level down, limited to the surviving rows through @rowIds. Here
            // the successor lookup matches on CellNumber alone, with no RowId condition.
            string cellSQL = $@"
                                   Select *
                                   From [BlockCell]
                                   Where RowId in (@rowIds) AND CellId in
                                   (
                                       Select CellId from
                                       (
                                             Select CellId, -- Magic below effectively works as an outer join normally would
                                                    Coalesce(a.ExpiryDate, (
                                                        Select b.EffectiveDate
                                                        From [BlockCell] b
                                                        Where a.CellNumber = b.CellNumber and b.EffectiveDate > a.EffectiveDate
                                                        Order by b.EffectiveDate
                                                        LIMIT 1
                                                    )) as ExpiryDateCalc
                                             From [BlockCell] a
                                             -- Effective date within the interval or effective date before the interval and expiry inside/after the interval
                                             Where (EffectiveDate >= {{0}} and EffectiveDate < {{1}}) OR
                                                   (EffectiveDate <= {{0}} AND (ExpiryDateCalc is null or ExpiryDateCalc > {{0}}))
                                        ) as cellIds
                                   )
                           ";

            using (await mutex.LockAsync())
            {
                using (ClientDataStoreContext db = new ClientDataStoreContext(fullPath))
                {
                    // Both bounds drop the offset and the time of day and keep the calendar date
                    // on the offset's own clock. An end of 14:30 becomes midnight of that day, so
                    // a version effective later that day fails the EffectiveDate < end test.
                    DateTime startDate = start.DateTime.Date;
                    DateTime endDate = end.DateTime.Date;
                    BlockDto[] blocks = await db.Block.FromSqlRaw(blockSQL, startDate, endDate).AsNoTracking().ToArrayAsync();

                    // With no block in the window, no rows or cells can be asked for, so both
                    // later queries are skipped.
                    if (blocks.Length == 0)
                    {
                        return new List<Block>() { };
                    }

                    List<int> blockIds = blocks.Select(a => a.BlockId).ToList();
                    string blockIdsString = string.Join(",", blockIds.Select(a => "'" + a.ToString().ToUpper() + "'").ToArray());
                    // This is text substitution, so the id list is already part of the SQL when
                    // FromSqlRaw sees it; only {0} and {1} remain as parameters.
                    rowSQL=rowSQL.Replace("@blockIds",blockIdsString);

                    BlockRowDto[] rows = await db.BlockRow.FromSqlRaw(rowSQL, startDate, endDate).AsNoTracking().ToArrayAsync();

                    // When none of their rows fall in the window, the blocks are returned without
                    // rows and the cell query is not run.
                    if (rows.Length == 0)
                    {
                        return blocks.Select(a => a.ToReal()).ToList();
                    }

                    List<int> rowIds = rows.Select(a => a.RowId).ToList();
                    string rowIdsString = string.Join(",", rowIds.Select(a => "'" + a.ToString().ToUpper() + "'").ToArray());
                    cellSQL=cellSQL.Replace("@rowIds",rowIdsString);

                    BlockCell[] cells = await db.BlockCell.FromSqlRaw(cellSQL, startDate, endDate).AsNoTracking().ToArrayAsync();
                    // When no cells match, the rows are still attached to their blocks below, just
                    // without cells.
                    if (cells.Length > 0)
                    {

                        //Wire the cells into the row and join the rows to the blocks
                        Dictionary<int, List<BlockCell>> cellsGrouped =
                            cells
                                .GroupBy(a => a.RowId)
                                .ToDictionary(a => a.Key, a => a.ToList());

                        foreach (BlockRowDto row in rows)
                        {
                            List<BlockCell> blockCells;
                            if (cellsGrouped.TryGetValue(row.RowId, out blockCells))
                            {
                                row.SetCells(blockCells);
                            }
                        }
                    }

                    // Blocks whose BlockId has no row in the window skip SetRows below.
                    Dictionary<int, List<BlockRowDto>> rowsGrouped =
                        rows
                            .GroupBy(a => a.BlockId)
                            .ToDictionary(a => a.Key, a => a.ToList());

                    foreach (BlockDto block in blocks)
                    {
                        List<BlockRowDto> blockRows;
                        if (rowsGrouped.TryGetValue(block.BlockId, out blockRows))
                        {
                            block.SetRows(blockRows);
                        }
                    }
                    // ToList converts every DTO before the context is disposed and the lock is
                    // released.
                    return blocks.Select(a => a.ToReal()).ToList();
                }
            }
        }

        /// <summary>
        /// The same three-level fetch as GetPeriodAsync, but with only a lower bound: it keeps
        /// every version that is still open or that expires after the since date, whenever it
        /// became effective.
        /// </summary>
        public async Task<IEnumerable<Block>> GetSinceAsync(DateTimeOffset since, int? employeeId = null)
        {
            // The only test is that ExpiryDateCalc is null or later than {0}. With since day 10, a
            // version superseded on day 12, or never superseded, is kept; one superseded on day 10
            // exactly, or earlier, is dropped.
            string blockSQL = $@"
                                   Select *
                                   From [Block]
                                   Where BlockId in
                                   (
                                       Select BlockId from
                                       (
                                             Select BlockId, -- Magic below effectively works as an outer join normally would
                                                    Coalesce(a.ExpiryDate,
                                                    (
                                                        Select b.EffectiveDate
                                                        From [Block] b
                                                        Where a.FieldNumber = b.FieldNumber and b.EffectiveDate > a.EffectiveDate
                                                        Order by b.EffectiveDate
                                                        LIMIT 1
                                                    )) as ExpiryDateCalc
                                             From [Block] a
                                             -- Currently active or was active after the date
                                             Where ExpiryDateCalc is null or ExpiryDateCalc > {{0}}
                                        ) as blockIds
                                   )
                            ";

            string rowSQL = $@"
                                   Select *
                                   From [BlockRow]
                                   Where BlockId in (@blockIds) AND RowId in
                                   (
                                       Select RowId from
                                       (
                                             Select RowId, -- Magic below effectively works as an outer join normally would
                                                    Coalesce(a.ExpiryDate, (
                                                        Select b.EffectiveDate
                                                        From [BlockRow] b
                                                        Where a.BlockId = b.BlockId and a.RowNumber = b.RowNumber and b.EffectiveDate > a.EffectiveDate
                                                        Order by b.EffectiveDate
                                                        LIMIT 1
                                                    )) as ExpiryDateCalc
                                             From [BlockRow] a
                                             -- Currently active or was active after the date
                                             Where ExpiryDateCalc is null or ExpiryDateCalc > {{0}}
                                        ) as rowIds
                                   )
                          ";

            string cellSQL = $@"
                                   Select *
                                   From [BlockCell]
                                   Where RowId in (@rowIds) AND CellId in
                                   (
                                       Select CellId from
                                       (
                                             Select CellId, -- Magic below effectively works as an outer join normally would
                                                    Coalesce(a.ExpiryDate, (
                                                        Select b.EffectiveDate
                                                        From [BlockCell] b
                                                        Where a.CellNumber = b.CellNumber and b.EffectiveDate > a.EffectiveDate
                                                        Order by b.EffectiveDate
                                                        LIMIT 1
                                                    )) as ExpiryDateCalc
                                             From [BlockCell] a
                                             -- Currently active or was active after the date
                                             Where ExpiryDateCalc is null or ExpiryDateCalc > {{0}}
                                        ) as cellIds
                                   )
                           ";

            using (await mutex.LockAsync())
            {
                using (ClientDataStoreContext db = new ClientDataStoreContext(fullPath))
                {

                    // Only the date part of since is used, so 23:00 on day 10 compares as midnight
                    // of day 10, and a version superseded at 08:00 that day is kept.
                    DateTime startDate = since.DateTime.Date;
                    BlockDto[] blocks = await db.Block.FromSqlRaw(blockSQL, startDate).AsNoTracking().ToArrayAsync();

                    if (blocks.Length == 0)
                    {
                        return new List<Block>() { };
                    }

                    List<int> blockIds = blocks.Select(a => a.BlockId).ToList();
                    string blockIdsString = string.Join(",", blockIds.Select(a => "'" + a.ToString().ToUpper() + "'").ToArray());
                    // The block ids become literal SQL text in place of @blockIds; the since date
                    // stays the only parameter.
                    rowSQL=rowSQL.Replace("@blockIds",blockIdsString);

                    BlockRowDto[] rows = await db.BlockRow.FromSqlRaw(rowSQL, startDate).AsNoTracking().ToArrayAsync();

                    // Blocks with no surviving rows are returned without rows, and the cell query
                    // is not run.
                    if (rows.Length == 0)
                    {
                        return blocks.Select(a => a.ToReal()).ToList();
                    }

                    List<int> rowIds = rows.Select(a => a.RowId).ToList();
                    string rowIdsString = string.Join(",", rowIds.Select(a => "'" + a.ToString().ToUpper() + "'").ToArray());
                    cellSQL=cellSQL.Replace("@rowIds",rowIdsString);

                    BlockCell[] cells = await db.BlockCell.FromSqlRaw(cellSQL, startDate).AsNoTracking().ToArrayAsync();
                    // An empty cell result skips only the cell wiring; rows are still attached to
                    // blocks afterwards.
                    if (cells.Length > 0)
                    {

                        //Wire the cells into the row and join the rows to the blocks
                        Dictionary<int, List<BlockCell>> cellsGrouped =
                            cells
                                .GroupBy(a => a.RowId)
                                .ToDictionary(a => a.Key, a => a.ToList());

                        foreach (BlockRowDto row in rows)
                        {
                            List<BlockCell> blockCells;
                            if (cellsGrouped.TryGetValue(row.RowId, out blockCells))
                            {
                                row.SetCells(blockCells);
                            }
                        }
                    }

                    Dictionary<int, List<BlockRowDto>> rowsGrouped =
                        rows
                            .GroupBy(a => a.BlockId)
                            .ToDictionary(a => a.Key, a => a.ToList());

                    foreach (BlockDto block in blocks)
                    {
                        List<BlockRowDto> blockRows;
                        if (rowsGrouped.TryGetValue(block.BlockId, out blockRows))
                        {
                            block.SetRows(blockRows);
                        }
                    }
                    return blocks.Select(a => a.ToReal()).ToList();
                }
            }
        }

        /// <summary>
        /// The earliest effective date held, or null when no block is stored.
        /// </summary>
        public async Task<DateTime?> GetBeginning()
        {
            using (var db = new ClientDataStoreContext(fullPath))
            {
                // The emptiness check comes first, so an empty table gives null instead of asking
                // for the minimum over no rows.
                if (!await db.Block.AnyAsync()) { return null; }
                return await db.Block.MinAsync(a => a.EffectiveDate);
            }
        }

        /// <summary>
        /// Deletes block versions whose computed expiry falls before now minus KeepWindow, using
        /// the same ExpiryDateCalc as the reads. A version with no ExpiryDate and no later version
        /// for its FieldNumber is never removed.
        /// </summary>
        public async Task<bool> ClearOldAsync()
        {
            // This string is not interpolated, so {0} is a real parameter, bound to the cutoff
            // date below.
            const string deleteSQL = @"
                                   DELETE FROM [Block] WHERE BlockId in
                                   (
                                       Select BlockId from
                                       (
                                             Select BlockId, -- Magic below effectively works as an outer apply normally would
                                                    Coalesce(a.ExpiryDate, (
                                                        Select b.EffectiveDate
                                                        From [Block] b
                                                        Where a.FieldNumber = b.FieldNumber and b.EffectiveDate > a.EffectiveDate
                                                        Order by b.EffectiveDate
                                                        LIMIT 1
                                                    )) as ExpiryDateCalc
                                             From [Block] a
                                             Where ExpiryDateCalc is not null and ExpiryDateCalc < {0}
                                        ) as oldBlocksIds
                                   )
                            ";
            using (await mutex.LockAsync())
            {
                using (ClientDataStoreContext db = new ClientDataStoreContext(fullPath))
                {
                    try
                    {
                        // This is local time minus the window, with the time of day kept. For
                        // example, with a 30-day window, a version superseded 31 days ago is
                        // deleted and one superseded 29 days ago is kept.
                        DateTime cutoffDate = DateTime.Now - this.KeepWindow;

                        await db.Database.ExecuteSqlRawAsync(deleteSQL, cutoffDate);
                        await db.SaveChangesAsync();
                        return true;
                    }
                    catch (Exception e)
                    {
                        logger.Error(e);
                        return false;
                    }
                }
            }
        }

        /// <summary>
        /// Reads the last sync time stored for the block entry. When DbSyncHelper reports failure,
        /// the result is the default of DateTimeOffset?, which is null.
        /// </summary>
        public async Task<DateTimeOffset?> GetSyncTimeAsync()
        {
            using (await mutex.LockAsync())
            {
                using (ClientDataStoreContext db = new ClientDataStoreContext(fullPath))
                {
                    ResultMessage<DateTimeOffset?> resultMessage = await DbSyncHelper.GetSyncTimeAsync(db, syncEntryName);
                    return resultMessage.Success ? resultMessage.Result : default;
                }
            }
        }


        /// <summary>
        /// Stores time as the last sync time for the block entry; DbSyncHelper does the write
        /// inside this method's own context and lock.
        /// </summary>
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
        /// DbSyncHelper's ResultMessage is passed straight back, so the caller learns whether
        /// clearing the block entry succeeded.
        /// </summary>
        public async Task<ResultMessage> ClearSyncInfo()
        {
            using (await mutex.LockAsync())
            {
                using (ClientDataStoreContext db = new ClientDataStoreContext(fullPath))
                {
                    return await DbSyncHelper.ClearSyncInfo(db, syncEntryName);
                }
            }
        }

        /// <summary>
        /// Follows the same pattern as GetSyncTimeAsync, for the version number: the result is null
        /// when the helper reports failure.
        /// </summary>
        public async Task<long?> GetSyncVersionAsync()
        {
            using (ClientDataStoreContext db = new ClientDataStoreContext(fullPath))
            {
                ResultMessage<long?> resultMessage = await DbSyncHelper.GetSyncVersionAsync(db, syncEntryName);
                return resultMessage.Success ? resultMessage.Result : default;
            }
        }


        /// <summary>
        /// Records a sync time and a version number together for the block entry in a single helper
        /// call.
        /// </summary>
        public async Task SetSyncVersionAsync(DateTimeOffset time, long version)
        {
            using (await mutex.LockAsync())
            {
                using (ClientDataStoreContext db = new ClientDataStoreContext(fullPath))
                {
                    await DbSyncHelper.SetSyncVersionAsync(db, time, version, syncEntryName);
                }
            }
        }
    }
}
