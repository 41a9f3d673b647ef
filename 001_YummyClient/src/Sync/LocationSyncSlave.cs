/*
 * Specializes BasicSyncSlave for Location records keyed by int. Its constructor forwards all eight
 * arguments to the base class unchanged and adds no behaviour.
 */
using System;
using Yummy.Client.DataStore;
using Yummy.List;
using Yummy.Logging;
using Yummy.Sync;

namespace Yummy.Client.Sync;

public class LocationSyncSlave : BasicSyncSlave<Location, int>
{
    public LocationSyncSlave(IBasicDatastore<Location> store, IMemoryStore<Location, Int32> memstore, YummyWebApiClient webApiClient, IBasicSyncQuery<Location> query, ILoggerFacade logger, TimeSpan maxTimeOffline, TimeSpan refreshPeriod, string title) : base(store, memstore, webApiClient, query, logger, maxTimeOffline, refreshPeriod, title)
    {
    }
}
