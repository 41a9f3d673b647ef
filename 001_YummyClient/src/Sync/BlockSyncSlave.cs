/*
 * Specializes RegularSyncSlave for Block records keyed by Int32. All nine constructor arguments
 * pass straight to the base constructor, including the keepWindow span that the basic slaves here
 * do not take.
 */
using System;
using Yummy.Agronomy;
using Yummy.Client.DataStore;
using Yummy.Logging;
using Yummy.Sync;


namespace Yummy.Client.Sync
{
    public class BlockSyncSlave : RegularSyncSlave<Block,Int32>
    {
        public BlockSyncSlave(IRegularDatastore<Block, Int32> store, IRegularMemoryStore<Block, Int32> memstore, YummyWebApiClient webApiClient, IRegularQuery<Block, Int32> query, ILoggerFacade logger, TimeSpan maxTimeOffline, TimeSpan refreshPeriod, TimeSpan keepWindow, string title) : base(store, memstore, webApiClient, query, logger, maxTimeOffline, refreshPeriod, keepWindow, title)
        {
        }
    }
}
