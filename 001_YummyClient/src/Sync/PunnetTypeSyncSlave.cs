/*
 * Specializes BasicSyncSlave for PunnetType records keyed by Int32. It takes the concrete
 * PunnetType data store, memory store and web query classes and forwards them, with the other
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
    public class PunnetTypeSyncSlave : BasicSyncSlave<PunnetType,Int32>
    {
        public PunnetTypeSyncSlave(PunnetTypeDataStore store, PunnetTypeMemoryStore memstore, YummyWebApiClient apiClient, PunnetTypeWebQuery webQuery, ILoggerFacade logger, TimeSpan maxTimeOffline, TimeSpan refreshPeriod, String title) : base(store, memstore, apiClient, webQuery, logger, maxTimeOffline, refreshPeriod, title)
        {
        }
    }
}
