/*
 * Specializes RegularSyncSlave for BlockRow records with Int32 keys and adds no behaviour. The
 * constructor forwards the stores, web client, query, logger, the three time spans and the title
 * to the base unchanged.
 */
using System;
using Yummy.Agronomy;
using Yummy.Client.DataStore;
using Yummy.Logging;
using Yummy.Sync;

namespace Yummy.Client.Sync
{
    public class BlockRowSyncSlave : RegularSyncSlave<BlockRow, Int32>
    {
        public BlockRowSyncSlave(IRegularDatastore<BlockRow, Int32> store, IRegularMemoryStore<BlockRow, Int32> memstore, YummyWebApiClient webApiClient, IRegularQuery<BlockRow, Int32> query, ILoggerFacade logger, TimeSpan maxTimeOffline, TimeSpan refreshPeriod, TimeSpan keepWindow, string title) : base(store, memstore, webApiClient, query, logger, maxTimeOffline, refreshPeriod, keepWindow, title)
        {
        }
    }
}
