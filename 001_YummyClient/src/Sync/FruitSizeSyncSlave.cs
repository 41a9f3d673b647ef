/*
 * Specializes BasicSyncSlave for FruitSize records keyed by String. It requires the concrete
 * FruitSize data store, memory store and web query classes and passes them, with the remaining
 * arguments, to the base.
 */
using Microsoft.Extensions.Logging;
using System;
using Yummy.Client.DataStore;
using Yummy.Client.Lists;
using Yummy.List;
using Yummy.Logging;
using Yummy.Sync;

namespace Yummy.Client.Sync
{
    public class FruitSizeSyncSlave : BasicSyncSlave<FruitSize,String>
    {
        public FruitSizeSyncSlave(FruitSizeDataStore store, FruitSizeMemoryStore memstore, YummyWebApiClient apiClient, FruitSizeWebQuery webQuery, ILoggerFacade logger, TimeSpan maxTimeOffline, TimeSpan refreshPeriod,String title) : base(store, memstore, apiClient, webQuery, logger, maxTimeOffline, refreshPeriod, title)
        {
        }
    }
}
