/*
 * Specializes RegularSyncSlave for PickSequence records keyed by Guid and adds no state or logic.
 * All nine constructor arguments are passed unchanged to the base class.
 */
using System;
using Yummy.Client.DataStore;
using Yummy.Logging;
using Yummy.Picking;
using Yummy.Sync;

namespace Yummy.Client.Sync;

public class PickSequenceSyncSlave : RegularSyncSlave<PickSequence, Guid>
{
    public PickSequenceSyncSlave(IRegularDatastore<PickSequence, Guid> store, IRegularMemoryStore<PickSequence, Guid> memstore, YummyWebApiClient webApiClient, IRegularQuery<PickSequence, Guid> query, ILoggerFacade logger, TimeSpan maxTimeOffline, TimeSpan refreshPeriod, TimeSpan keepWindow, string title) : base(store, memstore, webApiClient, query, logger, maxTimeOffline, refreshPeriod, keepWindow, title)
    {
    }
}
