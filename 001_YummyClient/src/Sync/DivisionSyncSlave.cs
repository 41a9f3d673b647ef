/*
 * Specializes BasicSyncSlave for Division records whose memory-store key is a string. Every
 * constructor argument is forwarded to the base unchanged, and no behaviour is added.
 */
using System;
using Yummy.Client.DataStore;
using Yummy.List;
using Yummy.Logging;
using Yummy.Sync;

namespace Yummy.Client.Sync;

public class DivisionSyncSlave : BasicSyncSlave<Division,string>
{
    public DivisionSyncSlave(IBasicDatastore<Division> store, IMemoryStore<Division,String> memstore, YummyWebApiClient webApiClient, IBasicSyncQuery<Division> query, ILoggerFacade logger, TimeSpan maxTimeOffline, TimeSpan refreshPeriod,String title) : base(store, memstore, webApiClient, query, logger, maxTimeOffline, refreshPeriod,title)
    {
    }
}
