/*
 * Specializes BasicSyncSlave for WarningType records keyed by Int32. The constructor passes every
 * argument to the base class unchanged and adds nothing.
 */
using System;
using Yummy.Client.DataStore;
using Yummy.List;
using Yummy.Logging;
using Yummy.Sync;

namespace Yummy.Client.Sync;

public class WarningTypeSyncSlave : BasicSyncSlave<WarningType,Int32>
{
    public WarningTypeSyncSlave(IBasicDatastore<WarningType> store, IMemoryStore<WarningType,Int32> memstore, YummyWebApiClient webApiClient, IBasicSyncQuery<WarningType> query, ILoggerFacade logger, TimeSpan maxTimeOffline, TimeSpan refreshPeriod,String title) : base(store, memstore, webApiClient, query, logger, maxTimeOffline, refreshPeriod,title)
    {
    }
}
