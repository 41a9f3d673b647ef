/*
 * Specializes SequenceSyncSlave for WorkerTagLocalHistory records keyed by Guid. Unlike the other
 * slaves, keepWindow here may be null, and the constructor supplies two selector functions of its
 * own to the base.
 */
using System;
using Yummy.Client.DataStore;
using Yummy.Client.Work;
using Yummy.Logging;
using Yummy.Sync;

namespace Yummy.Client.Sync;

public class WorkerTagLocalHistorySyncSlave : SequenceSyncSlave<WorkerTagLocalHistory,Guid>
{
    public WorkerTagLocalHistorySyncSlave
        (ISeriousDatastore<WorkerTagLocalHistory> store
        , ISeriousMemoryStore<WorkerTagLocalHistory,Guid> memstore
        , YummyWebApiClient webApiClient, ISequenceQuery<WorkerTagLocalHistory> query
        , ILoggerFacade logger
        , TimeSpan maxTimeOffline
        , TimeSpan refreshPeriod
        , TimeSpan? keepWindow, String title) 
        : base(store, memstore, webApiClient, query, logger, maxTimeOffline, refreshPeriod, keepWindow, history=>history.Id!.Value,history=>history.TimeAssigned,title)
    {
    }
}
