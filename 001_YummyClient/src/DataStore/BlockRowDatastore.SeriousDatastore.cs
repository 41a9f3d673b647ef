/*
 * Reads BlockRow versions active in a period or since a date, gives the earliest stored effective
 * date, and deletes versions that ended before the keep window. Each read runs two raw SQL queries
 * on one context under the shared lock: first the matching row versions, then only the cells of
 * those RowIds, which are grouped by RowId and attached before each row goes through ToReal. A
 * version's end is its ExpiryDate or else the EffectiveDate of the next later version with the
 * same BlockId and RowNumber, so a latest version without an expiry counts as still active.
 */
using Microsoft.EntityFrameworkCore;
using Yummy.Types;
using Yummy.Agronomy;

namespace Yummy.Client.DataStore
{
    public partial class BlockRowDatastore : ISeriousDatastore<BlockRow>
    {
        /// <summary>
        /// Returns versions active at any point in the period: those starting inside [start, end)
        /// and those starting on or before start that had not ended by start. For example, a
        /// version effective before start whose successor begins a day after start is kept, as is
        /// one beginning halfway through the period, while one whose successor begins exactly at
        /// start is dropped by the strict &gt; test.
        /// </summary>
        public async Task<IEnumerable<BlockRow>> GetPeriodAsync(DateTimeOffset start, DateTimeOffset end, int? employeeId = default)
        {
            // The doubled braces come out of the interpolated string as literal {0} and {1}, which
            // FromSqlRaw then binds to startDate and endDate as parameters; single braces would be
            // consumed by the interpolation itself.
            var rowSQL = $@"
                                   Select *
                                   From [BlockRow]
                                   Where RowId in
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

            // The @rowIds token is not a bound parameter but text replaced below with the quoted
            // id list, and the same period test is applied to cell versions.
            var cellSQL = $@"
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

            // Held across both queries, so no write made through this instance can change the
            // tables between the row query and the cell query.
            using (await mutex.LockAsync())
            {
                using (var db = new ClientDataStoreContext(fullPath))
                {
                    // Only the calendar date of the offset's own clock time is used, with the
                    // offset dropped; a start at 18:45 becomes midnight of that day, so the whole
                    // first day is covered, and with end also truncated, versions starting on the
                    // end day itself fall outside the < test.
                    var startDate = start.DateTime.Date;
                    var endDate = end.DateTime.Date;
                    var rows = await db.BlockRow.FromSqlRaw(rowSQL, startDate, endDate).AsNoTracking().ToArrayAsync();

                    // With no rows no cells can belong to them, so the cell query is skipped.
                    if (rows.Length == 0)
                    {
                        return new List<BlockRow>();
                    }

                    var ids = rows.Select(a => a.RowId).ToList();
                    // Each id is turned to text, upper-cased and single-quoted, then comma-joined;
                    // ids a and b give 'A','B', which is spliced into the IN list of the cell
                    // query.
                    var idString = string.Join(",", ids.Select(a => "'" + a.ToString().ToUpper() + "'").ToArray());

                    cellSQL = cellSQL.Replace("@rowIds", idString);

                    // The same two dates bind {0} and {1} in the cell query.
                    var cells = await db.BlockCell.FromSqlRaw(cellSQL, startDate, endDate).AsNoTracking().ToArrayAsync();

                    if (cells.Length > 0)
                    {
                        // GroupBy gives one list per RowId, so a single lookup yields all cells of
                        // a row; rows with no entry are left without SetCells being called.
                        var cellDict = cells.GroupBy(a => a.RowId).ToDictionary(a => a.Key, a => a.ToList());

                        foreach (var row in rows)
                        {
                            if (cellDict.TryGetValue(row.RowId, out var theseCells))
                            {
                                row.SetCells(theseCells);
                            }
                        }
                    }

                    // ToReal runs after SetCells, so the conversion sees the attached cells.
                    return rows.Select(a => a.ToReal()).ToList();
                }
            }
        }

        /// <summary>
        /// Returns every version that had not ended by the since date: open-ended ones and those
        /// whose derived end is after it. There is no bound on EffectiveDate, so versions starting
        /// after since are included, as are versions begun long before since that are still open.
        /// </summary>
        public async Task<IEnumerable<BlockRow>> GetSinceAsync(DateTimeOffset since, int? employeeId = default)
        {
            var rowSQL = $@"
                                   Select *
                                   From [BlockRow]
                                   Where RowId in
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

            var cellSQL = $@"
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
                using (var db = new ClientDataStoreContext(fullPath))
                {
                    // Truncated to midnight of the offset's own clock date, as in GetPeriodAsync,
                    // so a version ending later on the since day still counts as active.
                    var startDate = since.DateTime.Date;
                    var rows = await db.BlockRow.FromSqlRaw(rowSQL, startDate).AsNoTracking().ToArrayAsync();

                    if (rows.Length == 0)
                    {
                        return new List<BlockRow>();
                    }

                    var ids = rows.Select(a => a.RowId).ToList();
                    var idString = string.Join(",", ids.Select(a => "'" + a.ToString().ToUpper() + "'").ToArray());

                    cellSQL = cellSQL.Replace("@rowIds", idString);

                    // Only {0} appears in this cell query, so one argument is bound.
                    var cells = await db.BlockCell.FromSqlRaw(cellSQL, startDate).AsNoTracking().ToArrayAsync();

                    if (cells.Length > 0)
                    {
                        var cellDict = cells.GroupBy(a => a.RowId).ToDictionary(a => a.Key, a => a.ToList());

                        foreach (var row in rows)
                        {
                            if (cellDict.TryGetValue(row.RowId, out var theseCells))
                            {
                                row.SetCells(theseCells);
                            }
                        }
                    }

                    return rows.Select(a => a.ToReal()).ToList();
                }
            }
        }

        /// <summary>
        /// The earliest effective date held, or null when no row is stored.
        /// </summary>
        public async Task<DateTime?> GetBeginning()
        {
            using (var db = new ClientDataStoreContext(fullPath))
            {
                // Any is checked first so MinAsync never runs over an empty table, where there is
                // no minimum to return.
                if (!await db.BlockRow.AnyAsync()) { return null; }
                return await db.BlockRow.MinAsync(a => a.EffectiveDate);
            }
        }

        /// <summary>
        /// Deletes only versions whose end, from their own expiry or from the next version with the
        /// same row number in the same block, lies before now minus KeepWindow. Open-ended current
        /// versions are never removed.
        /// </summary>
        public async Task<bool> ClearOldAsync()
        {
            // Uses the same derived end as the reads, but versions with no derived end are kept by
            // the is not null test, and the comparison is strict, so a version ending exactly at
            // the cut-off survives.
            var deleteSQL = $@"
                                   DELETE FROM [BlockRow] WHERE RowId in
                                   (
                                       Select RowId from
                                       (
                                             Select RowId, -- Magic below effectively works as an outer apply normally would
                                                    Coalesce(a.ExpiryDate, (
                                                        Select b.EffectiveDate
                                                        From [BlockRow] b
                                                        Where a.BlockId = b.BlockId and a.RowNumber = b.RowNumber and b.EffectiveDate > a.EffectiveDate
                                                        Order by b.EffectiveDate
                                                        LIMIT 1
                                                    )) as ExpiryDateCalc
                                             From [BlockRow] a
                                             Where ExpiryDateCalc is not null and ExpiryDateCalc < {{0}}
                                        ) as oldRowsIds
                                   )
                            ";

            using (await mutex.LockAsync())
            {
                using (var db = new ClientDataStoreContext(fullPath))
                {
                    try
                    {
                        // The cut-off keeps the current time of day, unlike the date-truncated
                        // reads; with a 30-day window, a version whose successor began 31 days ago
                        // is deleted and one whose successor began 29 days ago is kept.
                        var cutOff = DateTime.Now - KeepWindow;
                        var result = await db.Database.ExecuteSqlRawAsync(deleteSQL, cutOff);

                        await db.SaveChangesAsync();
                        return true;
                    }
                    catch (Exception ex)
                    {
                        // Failures are logged and reported as false rather than thrown, so callers
                        // must check the result.
                        logger.Error(ex);
                        return false;
                    }
                }
            }
        }
    }
}
