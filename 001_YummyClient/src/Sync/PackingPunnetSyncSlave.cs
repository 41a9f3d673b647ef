/*
 * Specializes RegularSyncSlave for packing punnet records keyed by Guid. The PackPunnet alias pins
 * the entity to the type in Yummy.Packing.PunnetIssue, and the constructor takes concrete store
 * and query classes and forwards all of them to the base.
 */
using System;
using Yummy.Client.Packing.PunnetIssue;
using Yummy.Client.DataStore;
using Yummy.Logging;
using Yummy.Packing.PunnetIssue;
using PackPunnet = Yummy.Packing.PunnetIssue.PackingPunnet;
using Yummy.Sync;

namespace Yummy.Client.Sync
{
    public class PackingPunnetSyncSlave : RegularSyncSlave<PackPunnet, Guid>
    {
        public PackingPunnetSyncSlave(PackingPunnetDatastore store, PackingPunnetMemStore memstore, YummyWebApiClient apiClient, PunnetIssueWebQuery query, Logging.ILoggerFacade logger, TimeSpan maxTimeOffline, TimeSpan refreshPeriod, TimeSpan keepWindow, String title) : base(store, memstore, apiClient, query, logger, maxTimeOffline, refreshPeriod, keepWindow, title)
        {
        }
    }
}
