/*
 * Binds the generic RegularSyncSlave to BlockCell records keyed by Int32. The class adds no
 * members of its own, and its constructor hands every argument, keepWindow included, to the base
 * constructor in the same order.
 */
using Microsoft.Extensions.Logging;
using System;
using Yummy.Agronomy;
using Yummy.Client.DataStore;
using Yummy.Logging;
using Yummy.Sync;

namespace Yummy.Client.Sync
{
    public class BlockCellSyncSlave : RegularSyncSlave<BlockCell,Int32>
    {
        public BlockCellSyncSlave(IRegularDatastore<BlockCell, Int32> store, IRegularMemoryStore<BlockCell, Int32> memstore, YummyWebApiClient webApiClient, IRegularQuery<BlockCell, Int32> query, ILoggerFacade logger, TimeSpan maxTimeOffline, TimeSpan refreshPeriod, TimeSpan keepWindow, string title) : base(store, memstore, webApiClient, query, logger, maxTimeOffline, refreshPeriod, keepWindow, title)
        {
        }
    }
}
