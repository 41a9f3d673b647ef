/*
 * Answers picking-data queries by location or by station from either an in-memory store or the
 * datastore. Both stores go to the base class and are also kept here under their picking-specific
 * interfaces. Each query first awaits the base class initMemstore. It then uses the memory store
 * only when that store's window starts strictly before the requested start and a non-empty block
 * list is given. Otherwise the datastore answers, and the blocks are not passed to it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Yummy.Agronomy;
using Yummy.Client.DataStore;
using Yummy.Sync;

namespace Yummy.Client.Picking;

/// <summary>
/// Picking data is in both datastore and memory store for timeframes.
/// Strategy is to use datastore if data is not loaded into memory
/// </summary>
/// <typeparam name="T"></typeparam>
/// <typeparam name="PK"></typeparam>
public class ClientPickingQuery<T, PK> : SeriousLocalQuery<T, PK>, IClientPickingQuery<T> where T : class where PK : IEquatable<PK>
{
    private readonly IClientPickingDatastore<T> fullDatastore;
    private readonly IClientPickingMemoryStore<T, PK> fullMemstore;

    public ClientPickingQuery(IClientPickingDatastore<T> datastore, IClientPickingMemoryStore<T, PK> memstore) : base(datastore, memstore)
    {
        this.fullDatastore = datastore;
        this.fullMemstore = memstore;
    }

    public async Task<IEnumerable<T>> GetPickingDataByLocation(DateTime startDate, DateTime endDate, IEnumerable<int> locationIds, IEnumerable<Block>? blocks = null)
    {
        await this.initMemstore();
        if (this.fullMemstore.WindowStart < startDate && blocks != null && blocks.Count() > 0)
        {
            // The memory store is queried in whole days: the start is cut back to midnight and the
            // end moves to the next midnight. For example, 09:15 to 16:40 on one day becomes that
            // day's midnight up to the following midnight.
            return this.fullMemstore.GetPickingDataByLocation(startDate.Date, endDate.Date.AddDays(1), locationIds, blocks);
        }
        else
        {
            // The datastore gets the times as given, without rounding.
            return await this.fullDatastore.GetPickingDataByLocation(startDate, endDate, locationIds);
        }
    }

    public async Task<IEnumerable<int>> GetPickingLocationsForStation(DateTime startDate, DateTime endDate, string stationName, IEnumerable<Block>? blocks = null)
    {
        await this.initMemstore();
        if (this.fullMemstore.WindowStart < startDate && blocks != null && blocks.Count() > 0)
        {
            return this.fullMemstore.GetPickingLocationsForStation(startDate.Date, endDate.Date.AddDays(1), stationName, blocks);
        }
        else
        {
            // The same rule applies here: without blocks, or when the memory window does not start
            // before startDate, the datastore answers.
            return await this.fullDatastore.GetPickingLocationsForStation(startDate, endDate, stationName);
        }
    }
}
