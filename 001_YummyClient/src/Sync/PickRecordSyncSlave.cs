/*
 * Specializes RegularSyncSlave for PickRecord records keyed by Guid. The constructor forwards
 * every argument, including the keepWindow span, to the base constructor in the same order.
 */
using System;
using Yummy.Client.DataStore;
using Yummy.Logging;
using Yummy.Picking;
using Yummy.Sync;

namespace Yummy.Client.Sync;

public class PickRecordSyncSlave : RegularSyncSlave<PickRecord,Guid>
{
    public PickRecordSyncSlave(IRegularDatastore<PickRecord,Guid> store, IRegularMemoryStore<PickRecord,Guid> memstore, YummyWebApiClient webApiClient, IRegularQuery<PickRecord,Guid> query, ILoggerFacade logger, TimeSpan maxTimeOffline, TimeSpan refreshPeriod, TimeSpan keepWindow, String title) : base(store, memstore, webApiClient, query, logger, maxTimeOffline, refreshPeriod, keepWindow, title)
    {
    }
}
