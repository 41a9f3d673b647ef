/*
 * Keeps the client's local copy of pick records in a SQLite-backed Entity Framework context, and
 * applies pick-record change events from the message bus to it. Every public method opens a fresh
 * ClientDataStoreContext on the file at fullPath and, except GetSyncVersionAsync, first takes the
 * shared AsyncLock, so operations on one instance run one at a time. Bulk loads (InsertManyAsync,
 * MergeAsync) and ClearOldAsync use KeepWindow to hold only records picked within that span before
 * now. Most writes and time-range reads use raw SQL, so DateTimeOffset values are converted by
 * hand with dtofConverter. Sync time and version bookkeeping is handed to DbSyncHelper under the
 * "pickrecord" entry name.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Storage.ValueConversion;
using Nito.AsyncEx;
using Yummy.List;
using Yummy.Logging;
using Yummy.Picking;
using Yummy.Sync;
using Yummy.Types;

namespace Yummy.Client.DataStore;

/// <summary>
/// Serves as both the picking datastore and the consumer for six pick-record events. The query and
/// write methods log failures and return false, while the ConsumeAsync handlers log and rethrow.
/// </summary>
public class PickRecordDatastore
  : IPickRecordClientPickingDatastore
  , IAsyncMessageConsumer<ClientPickRecordDeletedEvent>
  , IAsyncMessageConsumer<PickRecordBlockComboUpdatedEvent>
  , IAsyncMessageConsumer<PickRecordContainerTypeUpdatedEvent>
  , IAsyncMessageConsumer<PickRecordQuantityUpdatedEvent>
  , IAsyncMessageConsumer<PickRecordEmployeeUpdatedEvent>
  , IAsyncMessageConsumer<PickRecordWeightUpdatedEvent>
{
  /// <summary>
  /// Key under which DbSyncHelper stores this table's sync time and version, kept apart from other
  /// synced tables.
  /// </summary>
  private const string syncEntryName = "pickrecord";

  private readonly string fullPath;
  private readonly ILoggerFacade logger;
  /// <summary>
  /// Shared by all instance methods so that two calls never hold the database file at once. It is
  /// not shared across instances, so two datastores on the same path do not block each other.
  /// </summary>
  private readonly AsyncLock mutex = new();
  /// <summary>
  /// Raw SQL parameters skip the model's value conversions, so DateTimeOffset values bound into SQL
  /// text are turned into the converter's long form here.
  /// </summary>
  private readonly DateTimeOffsetToBinaryConverter dtofConverter;

  public PickRecordDatastore(string fullPath, ILoggerFacade logger, TimeSpan keepWindow)
  {
    this.fullPath = fullPath;
    this.logger = logger;
    KeepWindow = keepWindow;
    dtofConverter = new DateTimeOffsetToBinaryConverter();
  }

  /// <summary>
  /// Age limit for kept records: anything picked at or before now minus this span is skipped on
  /// insert and merge and removed by ClearOldAsync.
  /// </summary>
  public TimeSpan KeepWindow { get; private set; }

  // Gets all client pick records from the data store.
  public async Task<IEnumerable<PickRecord>> GetAllAsync()
  {
    using (await mutex.LockAsync())
    {
      using (var db = new ClientDataStoreContext(fullPath))
      {
        // AsNoTracking returns detached entities, so changes made to them by callers never reach
        // the database through this context.
        return await db.PickRecord.AsNoTracking().ToListAsync();
      }
    }
  }

  // Adds multiple client pick records to the data store.
  public async Task<bool> InsertManyAsync(IEnumerable<PickRecord> things)
  {
    using (await mutex.LockAsync())
    {
      using (var db = new ClientDataStoreContext(fullPath))
      {
        try
        {
          // Worked example: with a seven-day KeepWindow, a record picked eight days ago is dropped
          // and one picked six days ago is kept. If every record is dropped, an empty range is
          // saved and the method still returns true.
          var filtered = things
            .Where(a => a.PickedAt > DateTimeOffset.Now - KeepWindow)
            .ToList();
          // Plain inserts, so a record whose key already exists makes SaveChangesAsync throw; that
          // is logged and the whole batch returns false.
          await db.PickRecord.AddRangeAsync(filtered);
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

  // Updates the given client pick record in the data store.
  public async Task<bool> UpdateAsync(PickRecord thing)
  {
    // language = sqlite
    string updateSQL = @"
                                   Update [PickRecord]
                                   Set
                                        [PickRecordId] = {1},
                                        [EmployeeId] = {2},
                                        [PickedAt] = {3},
                                        [UnitId] = {4},
                                        [FillFactorNumerator] = {5},
                                        [FillFactorDenominator] = {6},
                                        [NetWeight] = {7},
                                        [EmptyWeight] = {8},
                                        [ContainerCount] = {9},
                                        [BlockId] = {10},
                                        [RowId] = {11},
                                        [CellId] = {12},
                                        [StationName] = {13},
                                        [Cage] = {14},
                                        [PayslipId] = {15}
                                   Where PickRecordGuid = {0}
            ";

    using (await mutex.LockAsync())
    {
      using (var db = new ClientDataStoreContext(fullPath))
      {
        try
        {
          // Placeholders {0} to {15} bind in argument order, with the guid as {0} in the WHERE
          // clause. If no row has that guid, the statement changes nothing and the method still
          // returns true.
          await db.Database.ExecuteSqlRawAsync(
            updateSQL,
            thing.PickRecordGuid,
            thing.PickRecordId,
            thing.EmployeeId,
            dtofConverter.ConvertToProvider(thing.PickedAt),
            thing.UnitId,
            thing.FillFactorNumerator,
            thing.FillFactorDenominator,
            thing.NetWeight,
            thing.EmptyWeight,
            thing.ContainerCount,
            thing.BlockId,
            thing.RowId,
            thing.CellId,
            thing.StationName,
            thing.Cage,
            thing.PayslipId);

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

  // Deletes the given client pick record from the data store.
  public async Task<bool> RemoveAsync(PickRecord thing)
  {
    // language = sqlite
    string deleteSQL = @"
                                   Delete from [PickRecord]
                                   Where PickRecordGuid = {0}
            ";

    using (await mutex.LockAsync())
    {
      using (var db = new ClientDataStoreContext(fullPath))
      {
        try
        {
          await db.Database.ExecuteSqlRawAsync(deleteSQL, thing.PickRecordGuid);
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

  // Deletes all of the client pick records from the data store.
  public async Task<bool> ClearAsync()
  {
    // language = sqlite
    string deleteSQL = @"
                                   Delete from [PickRecord]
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

  // Merge all client pick records in the given enumeration with the local data store.
  // - This involves updating records where they already exist locally and inserting new records.
  //   Note that we don't delete the extra local records because we assume that what we are being 
  //   given is just a subset of what is on the server.
  public async Task<bool> MergeAsync(IEnumerable<PickRecord> things)
  {
    // language = sqlite
    string upsertSQL = @"
                                   Update [PickRecord]
                                   Set
                                        [PickRecordId] = {1},
                                        [EmployeeId] = {2},
                                        [PickedAt] = {3},
                                        [UnitId] = {4},
                                        [FillFactorNumerator] = {5},
                                        [FillFactorDenominator] = {6},
                                        [NetWeight] = {7},
                                        [EmptyWeight] = {8},
                                        [ContainerCount] = {9},
                                        [BlockId] = {10},
                                        [RowId] = {11},
                                        [CellId] = {12},
                                        [StationName] = {13},
                                        [Cage] = {14},
                                        [PayslipId] = {15}
                                   Where PickRecordGuid = {0};
                                   Insert into [PickRecord](
                                         [PickRecordGuid],
                                         [PickRecordId],
                                         [EmployeeId],
                                         [PickedAt],
                                         [UnitId],
                                         [FillFactorNumerator],
                                         [FillFactorDenominator],
                                         [NetWeight],
                                         [EmptyWeight],
                                         [ContainerCount],
                                         [BlockId],
                                         [RowId],
                                         [CellId],
                                         [StationName],
                                         [Cage],
                                         [PayslipId])
                                    Select {0},{1},{2},{3},{4},{5},{6},{7},{8},{9},{10},{11},{12},{13},{14},{15}
                                    WHERE (Select Changes() = 0);
            ";

    // Filtered before taking the lock, using the same KeepWindow rule as InsertManyAsync.
    var filtered = things
      .Where(a => a.PickedAt > DateTimeOffset.Now - KeepWindow)
      .ToList();

    using (await mutex.LockAsync())
    {
      using (var db = new ClientDataStoreContext(fullPath))
      {
        // One transaction spans all records, so a failure on any record rolls back the merge of
        // the whole batch.
        using (var transaction = await db.Database.BeginTransactionAsync())
        {
          try
          {
            foreach (var r in filtered)
            {
              // The upsert runs as two statements: the UPDATE matches by guid, then the INSERT
              // runs only if SQLite's changes() reports that the UPDATE touched zero rows. Worked
              // example: a guid already stored gives changes() = 1, so only the update applies. A
              // new guid gives 0, so the row is inserted with the same sixteen values.
              await db.Database.ExecuteSqlRawAsync(
                upsertSQL,
                r.PickRecordGuid,
                r.PickRecordId,
                r.EmployeeId,
                dtofConverter.ConvertToProvider(r.PickedAt),
                r.UnitId,
                r.FillFactorNumerator,
                r.FillFactorDenominator,
                r.NetWeight,
                r.EmptyWeight,
                r.ContainerCount,
                r.BlockId,
                r.RowId,
                r.CellId,
                r.StationName,
                r.Cage,
                r.PayslipId);
            }

            // Local rows missing from the given set are left untouched; only the upserts above are
            // committed.
            await transaction.CommitAsync();
            await db.SaveChangesAsync();
            return true;
          }
          catch (Exception ex)
          {
            // Rolls back every upsert in this batch before logging, then reports false.
            await transaction.RollbackAsync();
            logger.Error(ex);
            return false;
          }
        }
      }
    }
  }

  // Deletes all of the client pick records with pick record guids in the given enumeration from local data store.
  public async Task<bool> DeleteAsync(IEnumerable<Guid> deletePKs)
  {
    // Nothing to delete, so it returns success without locking or opening the database.
    if (!deletePKs.Any())
    {
      return true;
    }

    // language = sqlite
    string keysToDelete = string.Join(",", deletePKs.Select(a => "'" + a.ToString().ToUpper() + "'").ToArray());
    // The key list is built into the SQL text rather than bound as parameters. Each guid becomes
    // an uppercase quoted literal joined by commas, so two keys give 'X','Y' inside the IN clause.
    string deleteSQL = @"
                                   Delete from [PickRecord]
                                   Where PickRecordGuid in (" + keysToDelete + @")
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

  // Returns the beginning timestamp of the data set.
  public async Task<DateTime?> GetBeginning()
  {
    using (var _ = await mutex.LockAsync())
    {
      using (var db = new ClientDataStoreContext(fullPath))
      {
        // MinAsync throws on an empty sequence, so emptiness is checked first and null is returned
        // instead.
        if (await db.PickRecord.AsNoTracking().AnyAsync())
        {
          var s = await db.PickRecord.AsNoTracking().MinAsync(a => a.PickedAt);
          // DateTime gives the clock time as stored with its own offset, not converted to UTC or
          // local time.
          return s.DateTime;
        }

        return null;
      }
    }
  }

  // Gets all client pick records from the data store that were recorded within the given period.
  // - This information includes the the Id of the picking unit, and the time at which they were recorded.
  public async Task<IEnumerable<PickRecord>> GetPeriodAsync(DateTimeOffset start, DateTimeOffset end, int? employeeId = null)
  {
    // language = sqlite
    string recordSQL = @"
                                Select *
                                From [PickRecord]
                                Where PickedAt >= {0} AND PickedAt < {1}
                           ";

    using (await mutex.LockAsync())
    {
      using (var db = new ClientDataStoreContext(fullPath))
      {
        // Both bounds go through the same converter before binding, so they compare against
        // PickedAt as raw long values. The range is half-open, including start and excluding end.
        var startDate = dtofConverter.ConvertToProvider(start);
        var endDate = dtofConverter.ConvertToProvider(end);
        var args = new List<object>() { startDate, endDate };
        // The employee filter is added as a bound parameter {2} only when an id is given;
        // otherwise all employees' records in the range are returned.
        if (employeeId != null)
        {
          args.Add(employeeId);
          recordSQL += "\n AND EmployeeId = {2}";
        }

        // FromSqlRaw maps the SELECT * columns onto PickRecord, and the result is materialized as
        // an array while the lock is still held.
        return await db.PickRecord.FromSqlRaw(recordSQL, args.ToArray()).AsNoTracking().ToArrayAsync();
      }
    }
  }

  // Gets all client pick records from the data store that were recorded after the given start time.
  // - This information includes the the Id of the picking unit, and the time at which they were recorded.
  public async Task<IEnumerable<PickRecord>> GetSinceAsync(DateTimeOffset since, int? employeeId = null)
  {
    // language = sqlite
    string recordSQL = @"
                                   Select *
                                   From [PickRecord]
                                   Where PickedAt >= {0}
                           ";

    using (await mutex.LockAsync())
    {
      using (var db = new ClientDataStoreContext(fullPath))
      {
        var dateSince = dtofConverter.ConvertToProvider(since);
        var args = new List<object>() { dateSince };
        // Same optional employee filter as GetPeriodAsync, bound here as {1} because only one date
        // parameter comes before it.
        if (employeeId != null)
        {
          args.Add(employeeId);
          recordSQL += "\n AND EmployeeId = {1}";
        }

        return await db.PickRecord.FromSqlRaw(recordSQL, args.ToArray()).AsNoTracking().ToArrayAsync();
      }
    }
  }

  // Clears out all Pick Record older than the current keep window from the data store.
  public async Task<bool> ClearOldAsync()
  {
    using (await mutex.LockAsync())
    {
      using (var db = new ClientDataStoreContext(fullPath))
      {
        try
        {
          // Cut-off matches the insert and merge filter, so records that a load would skip are the
          // ones removed here.
          var olderThan = DateTimeOffset.Now - KeepWindow;
          var toDelete = db.PickRecord.Where(a => a.PickedAt < olderThan);
          // RemoveRange enumerates the query, so matching rows are loaded and tracked first and
          // then deleted one by one by SaveChangesAsync.
          db.PickRecord.RemoveRange(toDelete);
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

  // Gets the current server time recorded for the time of the most recent syncronisation.
  public async Task<DateTimeOffset?> GetSyncTimeAsync()
  {
    using (await mutex.LockAsync())
    {
      using (var db = new ClientDataStoreContext(fullPath))
      {
        // The helper returns a result message; a failed lookup is reported to the caller as null
        // rather than as an exception.
        var rm = await DbSyncHelper.GetSyncTimeAsync(db, syncEntryName);
        return rm.Success ? rm.Result : null;
      }
    }
  }

  // Sets the time of the most recent syncronisation based on the current server time.
  public async Task SetSyncTimeAsync(DateTimeOffset time)
  {
    using (await mutex.LockAsync())
    {
      using (var db = new ClientDataStoreContext(fullPath))
      {
        // Writes only the sync time under this table's entry name; SetSyncVersionAsync writes the
        // time together with a version.
        await DbSyncHelper.SetSyncTimeAsync(db, time, syncEntryName);
        return;
      }
    }
  }

  // Clears out all data related to syncronisation.
  public async Task<ResultMessage> ClearSyncInfo()
  {
    using (await mutex.LockAsync())
    {
      using (var db = new ClientDataStoreContext(fullPath))
      {
        // The helper's ResultMessage is passed back unchanged, so callers see its success flag and
        // content directly.
        return await DbSyncHelper.ClearSyncInfo(db, syncEntryName);
      }
    }
  }

  // Gets the last known server db version we are synced to.
  public async Task<long?> GetSyncVersionAsync()
  {
    using (var db = new ClientDataStoreContext(fullPath))
    {
      // Runs without taking the mutex, unlike the other sync methods. A failed lookup again yields
      // null.
      var rm = await DbSyncHelper.GetSyncVersionAsync(db, syncEntryName);
      return rm.Success ? rm.Result : null;
    }
  }

  // Sets the time and server db version of the most recent syncronisation based on the current server time.
  public async Task SetSyncVersionAsync(DateTimeOffset time, long version)
  {
    using (await mutex.LockAsync())
    {
      using (var db = new ClientDataStoreContext(fullPath))
      {
        await DbSyncHelper.SetSyncVersionAsync(db, time, version, syncEntryName);
        return;
      }
    }
  }

  // Gets the picking data for a given date period filtered on location.
  public async Task<IEnumerable<PickRecord>> GetPickingDataByLocation(DateTime startDate, DateTime endDate, IEnumerable<int> locationIds)
  {
    // language = sqlite
    string sql = @"
                        Select pr.*
                        From [PickRecord] as pr 
                        left join [Block] as b on pr.BlockId = b.BlockId
                        Where PickedAt >= {0} and PickedAt < {1} and b.LocationId in ({2})
                        ";

    using (await mutex.LockAsync())
    {
      using (var db = new ClientDataStoreContext(fullPath))
      {
        // Converting each DateTime to a DateTimeOffset applies the offset that matches its Kind
        // before the value is turned into its long form.
        var s = new DateTimeOffset(startDate);
        var e = new DateTimeOffset(endDate);
        // The fold starts from "0," and appends each id with a trailing comma, then trims the
        // commas at the ends. Worked example: ids 3 and 7 give "0,3,7,", trimmed to "0,3,7"; an
        // empty list gives "0", so the IN clause is never empty.
        var l = locationIds.Aggregate("0,", (a, b) => a + b.ToString() + ",").Trim(',');

        // The id list is put into the SQL text directly, so only the two dates remain as bound
        // parameters {0} and {1}.
        sql = sql.Replace("{2}", l);

        // Runs synchronously with ToArray while the lock is held, so the async method does its
        // query work inline.
        return db.PickRecord
          .FromSqlRaw(sql, dtofConverter.ConvertToProvider(s), dtofConverter.ConvertToProvider(e))
          .AsNoTracking()
          .ToArray();
      }
    }
  }

  // Gets the locations for a given date period and station name.
  // - This will return locations that the data would match regardless of which block is in the record.
  //   I.e. it returns all locations with records for the given date and station regardless of block.
  public async Task<IEnumerable<int>> GetPickingLocationsForStation(DateTime startDate, DateTime endDate, string stationName)
  {
    // language = sqlite
    string sql = @"
                        Select *
                        From Location
                        Where Id in (
                            Select Distinct LocationId
                            From [PickRecord] as pr left join [Block] as b on pr.BlockId = b.BlockId
                            Where PickedAt >= {0} and PickedAt < {1} and StationName = {2})
                        ";

    using (await mutex.LockAsync())
    {
      using (var db = new ClientDataStoreContext(fullPath))
      {
        // The subquery finds distinct LocationIds of blocks on this station's records in the
        // half-open date range. Matching Location rows are then projected to their ids only.
        return db.Location
          .FromSqlRaw(
            sql,
            dtofConverter.ConvertToProvider(new DateTimeOffset(startDate)),
            dtofConverter.ConvertToProvider(new DateTimeOffset(endDate)),
            stationName)
          .AsNoTracking()
          .Select(a => a.Id)
          .ToArray();
      }
    }
  }

  /// <summary>
  /// Removes the pick record and any PickTray rows that share its guid, in one batch of SQL run
  /// under the lock.
  /// </summary>
  public async Task ConsumeAsync(IEnvelope<ClientPickRecordDeletedEvent> message)
  {
    // language = sqlite
    string deleteSQL = @"
                Delete from [PickRecord]
                Where PickRecordGuid = {0};
                Delete from [PickTray]
                Where PickRecordGuid = {0};
            ";

    using (await mutex.LockAsync())
    {
      using (var db = new ClientDataStoreContext(fullPath))
      {
        try
        {
          // A guid with no stored rows deletes nothing and completes without error.
          await db.Database.ExecuteSqlRawAsync(deleteSQL, message.TBody.PickRecordGuid);
          await db.SaveChangesAsync();
          return;
        }
        catch (Exception ex)
        {
          logger.Error(ex);
          // Rethrown after logging, unlike the datastore methods that return false, so the failure
          // reaches whatever invoked this consumer.
          throw;
        }
      }
    }
  }

  /// <summary>
  /// Applies a block, row and cell change to the record with the message's guid, leaving every
  /// other column as stored.
  /// </summary>
  public async Task ConsumeAsync(IEnvelope<PickRecordBlockComboUpdatedEvent> message)
  {
    // language = sqlite
    var msg = message.TBody;
    string updateSQL = @"
                Update [PickRecord]
                Set BlockId = {1},
                    RowId = {2},
                    CellId = {3}
                Where PickRecordGuid = {0}
            ";

    using (await mutex.LockAsync())
    {
      using (var db = new ClientDataStoreContext(fullPath))
      {
        try
        {
          await db.Database.ExecuteSqlRawAsync(
            updateSQL,
            msg.PickRecordGuid,
            msg.BlockId,
            msg.RowId,
            msg.CellId);

          await db.SaveChangesAsync();
          return;
        }
        catch (Exception ex)
        {
          logger.Error(ex);
          throw;
        }
      }
    }
  }

  /// <summary>
  /// Replaces only the record's UnitId; as in the other handlers, an unknown guid updates nothing
  /// and raises no error.
  /// </summary>
  public async Task ConsumeAsync(IEnvelope<PickRecordContainerTypeUpdatedEvent> message)
  {
    // language = sqlite
    var msg = message.TBody;
    string updateSQL = @"
                Update [PickRecord]
                Set UnitId = {1}
                Where PickRecordGuid = {0}
            ";

    using (await mutex.LockAsync())
    {
      using (var db = new ClientDataStoreContext(fullPath))
      {
        try
        {
          await db.Database.ExecuteSqlRawAsync(
            updateSQL,
            msg.PickRecordGuid,
            msg.UnitId);

          await db.SaveChangesAsync();
          return;
        }
        catch (Exception ex)
        {
          logger.Error(ex);
          throw;
        }
      }
    }
  }

  /// <summary>
  /// Replaces the fill factor, mapping the message's Numerator and Denominator onto the stored
  /// numerator and denominator columns.
  /// </summary>
  public async Task ConsumeAsync(IEnvelope<PickRecordQuantityUpdatedEvent> message)
  {
    // language = sqlite
    var msg = message.TBody;
    string updateSQL = @"
                Update [PickRecord]
                Set FillFactorNumerator = {1},
                    FillFactorDenominator = {2}
                Where PickRecordGuid = {0}
            ";

    using (await mutex.LockAsync())
    {
      using (var db = new ClientDataStoreContext(fullPath))
      {
        try
        {
          await db.Database.ExecuteSqlRawAsync(
            updateSQL,
            msg.PickRecordGuid,
            msg.Numerator,
            msg.Denominator);

          await db.SaveChangesAsync();
          return;
        }
        catch (Exception ex)
        {
          logger.Error(ex);
          throw;
        }
      }
    }
  }

  /// <summary>
  /// Reassigns the record to the message's EmployeeId, which changes how the employee filters in
  /// GetPeriodAsync and GetSinceAsync match it.
  /// </summary>
  public async Task ConsumeAsync(IEnvelope<PickRecordEmployeeUpdatedEvent> message)
  {
    // language = sqlite
    var msg = message.TBody;
    string updateSQL = @"
                Update [PickRecord]
                Set EmployeeId = {1}
                Where PickRecordGuid = {0}
            ";

    using (await mutex.LockAsync())
    {
      using (var db = new ClientDataStoreContext(fullPath))
      {
        try
        {
          await db.Database.ExecuteSqlRawAsync(
            updateSQL,
            msg.PickRecordGuid,
            msg.EmployeeId);

          await db.SaveChangesAsync();
          return;
        }
        catch (Exception ex)
        {
          logger.Error(ex);
          throw;
        }
      }
    }
  }

  /// <summary>
  /// Overwrites both NetWeight and EmptyWeight with the message's new values in a single UPDATE,
  /// then logs and rethrows on failure like the other handlers.
  /// </summary>
  public async Task ConsumeAsync(IEnvelope<PickRecordWeightUpdatedEvent> message)
  {
    // language = sqlite
    var msg = message.TBody;
    string updateSQL = @"
                Update [PickRecord]
                Set NetWeight = {1},
                    EmptyWeight = {2}
                Where PickRecordGuid = {0}
            ";

    using (await mutex.LockAsync())
    {
      using (var db = new ClientDataStoreContext(fullPath))
      {
        try
        {
          await db.Database.ExecuteSqlRawAsync(
            updateSQL,
            msg.PickRecordGuid,
            msg.NewNetWeight,
            msg.NewEmptyWeight);

          await db.SaveChangesAsync();
          return;
        }
        catch (Exception ex)
        {
          logger.Error(ex);
          throw;
        }
      }
    }
  }
}
