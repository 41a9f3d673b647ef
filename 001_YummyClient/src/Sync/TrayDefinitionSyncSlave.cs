/*
 * Specializes BasicSyncSlave for TrayDefinition records keyed by Int32. It adds no members beyond
 * a constructor that forwards each argument to the base in order.
 */
using System;
using Yummy.Client.DataStore;
using Yummy.Logging;
using Yummy.Picking;
using Yummy.Sync;

namespace Yummy.Client.Sync;

public class TrayDefinitionSyncSlave : BasicSyncSlave<TrayDefinition,Int32>
{
    public TrayDefinitionSyncSlave(IBasicDatastore<TrayDefinition> store, IMemoryStore<TrayDefinition,Int32> memstore, YummyWebApiClient webApiClient, IBasicSyncQuery<TrayDefinition> query, ILoggerFacade logger, TimeSpan maxTimeOffline, TimeSpan refreshPeriod,String title) : base(store, memstore, webApiClient, query, logger, maxTimeOffline, refreshPeriod,title)
    {
    }
}
