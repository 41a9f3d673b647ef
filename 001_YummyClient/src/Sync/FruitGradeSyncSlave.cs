/*
 * Specializes BasicSyncSlave for FruitGrade records keyed by Int32. The constructor demands the
 * concrete FruitGrade data store, memory store and web query types rather than interfaces, then
 * forwards everything to the base.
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
    public class FruitGradeSyncSlave : BasicSyncSlave<FruitGrade,Int32>
    {
        public FruitGradeSyncSlave(FruitGradeDataStore store, FruitGradeMemoryStore memstore, YummyWebApiClient apiClient, FruitGradeWebQuery webQuery, ILoggerFacade logger, TimeSpan maxTimeOffline, TimeSpan refreshPeriod,String title) : base(store, memstore, apiClient, webQuery, logger, maxTimeOffline, refreshPeriod,title)
        {
        }
    }
}
