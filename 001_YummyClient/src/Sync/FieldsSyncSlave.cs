/*
 * Specializes BasicSyncSlave for Field records keyed by Int32. It adds nothing beyond a
 * constructor that passes every argument through to the base class unchanged.
 */
using Microsoft.Extensions.Logging;
using System;
using Yummy.Agronomy;
using Yummy.Client.DataStore;
using Yummy.Logging;
using Yummy.Sync;

namespace Yummy.Client.Sync
{
    public class FieldsSyncSlave : BasicSyncSlave<Field,Int32>
    {
        public FieldsSyncSlave(IBasicDatastore<Field> store, IMemoryStore<Field,Int32> memstore, YummyWebApiClient webApiClient, IBasicSyncQuery<Field> query, ILoggerFacade logger, TimeSpan maxTimeOffline, TimeSpan refreshPeriod,String title) : base(store, memstore, webApiClient, query, logger, maxTimeOffline, refreshPeriod,title)
        {
        }
    }
}
