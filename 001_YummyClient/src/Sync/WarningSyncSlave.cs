/*
 * Specializes TimeframeSyncSlave for Warning records keyed by Guid. It takes an ISeriousDatastore,
 * an ISeriousMemoryStore and a timeframe query, and forwards all arguments, keepWindow included,
 * to the base.
 */
using System;
using Yummy.Client.DataStore;
using Yummy.Logging;
using Yummy.Performance;
using Yummy.Sync;

namespace Yummy.Client.Sync;

public class WarningSyncSlave : TimeframeSyncSlave<Warning, Guid>
{
    public WarningSyncSlave(ISeriousDatastore<Warning> store, ISeriousMemoryStore<Warning, Guid> memstore, YummyWebApiClient webApiClient, ITimeframeQuery<Warning> query, ILoggerFacade logger,TimeSpan maxTimeOffline,TimeSpan refreshPeriod,TimeSpan keepWindow,string title) : base(store, memstore, webApiClient, query, logger, maxTimeOffline, refreshPeriod, keepWindow,title)
    {
    }
}
