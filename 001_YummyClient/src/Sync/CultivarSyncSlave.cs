/*
 * Specializes BasicSyncSlave for Cultivar records keyed by Guid. The constructor's apiClient and
 * webQuery parameters fill the base's web client and query positions, and nothing else is added.
 */
using System;
using Yummy.Client.DataStore;
using Yummy.List;
using Yummy.Logging;
using Yummy.Sync;

namespace Yummy.Client.Sync;

public class CultivarSyncSlave : BasicSyncSlave<Cultivar,Guid>
{
    public CultivarSyncSlave(IBasicDatastore<Cultivar> store, IMemoryStore<Cultivar, Guid> memstore, YummyWebApiClient apiClient, IBasicSyncQuery<Cultivar> webQuery, ILoggerFacade logger, TimeSpan maxTimeOffline, TimeSpan refreshPeriod, String title) : base(store, memstore, apiClient, webQuery, logger, maxTimeOffline, refreshPeriod, title)
    {
    }
}
