/*
 * Specializes RegularSyncSlave for PickTray records keyed by Guid. The class adds no behaviour,
 * and its constructor only forwards its nine arguments to the base.
 */
using System;
using Yummy.Client.DataStore;
using Yummy.Logging;
using Yummy.Picking;
using Yummy.Sync;

namespace Yummy.Client.Sync;

public class PickTraySyncSlave : RegularSyncSlave<PickTray, Guid>
{
                public PickTraySyncSlave(
                IRegularDatastore<PickTray, Guid> store,
                IRegularMemoryStore<PickTray, Guid> memstore,
                YummyWebApiClient webApiClient,
                IRegularQuery<PickTray, Guid> query,
                ILoggerFacade logger,
                TimeSpan maxTimeOffline,
                TimeSpan refreshPeriod,
                TimeSpan keepWindow,
                String title)
        : base(
            store: store,
            memstore: memstore,
            webApiClient: webApiClient,
            query: query,
            logger: logger,
            maxTimeOffline: maxTimeOffline,
            refreshPeriod: refreshPeriod,
            keepWindow: keepWindow,
            title: title)
    {
    }
}
