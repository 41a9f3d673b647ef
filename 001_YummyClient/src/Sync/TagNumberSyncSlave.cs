/*
 * Binds BasicSyncSlave to Yummy.Work.TagNumber records keyed by Int32. Unlike the other
 * parameters, the title is not supplied by the caller; it is fixed to "Tag numbers" in the base
 * call.
 */
using System;
using Yummy.Client.DataStore;
using Yummy.Logging;

using Yummy.Sync;
using Yummy.Client.Work;
        using TagNo=Yummy.Work.TagNumber;

namespace Yummy.Client.Sync;

public class TagNumberSyncSlave : BasicSyncSlave<TagNo,Int32>
{
    public TagNumberSyncSlave(IBasicDatastore<TagNo> store, IMemoryStore<TagNo,Int32> memstore, YummyWebApiClient webApiClient, IBasicSyncQuery<TagNo> query, ILoggerFacade logger, TimeSpan maxTimeOffline, TimeSpan refreshPeriod) : base(store, memstore, webApiClient, query, logger, maxTimeOffline, refreshPeriod, "Tag numbers")
    {
    }
}
