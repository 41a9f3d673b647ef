/*
 * Specializes BasicSyncSlave for Vehicle records keyed by Guid. Every constructor argument goes to
 * the base unchanged, and no behaviour is added.
 */
using System;
using Yummy.Client.DataStore;
using Yummy.Equipment;
using Yummy.Logging;
using Yummy.Sync;

namespace Yummy.Client.Sync;

public class VehiclesSyncSlave : BasicSyncSlave<Vehicle,Guid>
{
    public VehiclesSyncSlave(IBasicDatastore<Vehicle> store, IMemoryStore<Vehicle,Guid> memstore, YummyWebApiClient webApiClient, IBasicSyncQuery<Vehicle> query, ILoggerFacade logger, TimeSpan maxTimeOffline, TimeSpan refreshPeriod,String title) : base(store, memstore, webApiClient, query, logger, maxTimeOffline, refreshPeriod,title)
    {
    }
}
