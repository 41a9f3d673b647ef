/*
 * Specializes TimeframeSyncSlave for Team records keyed by team number, creation time and employee
 * id together, so entries that differ in any one of the three are separate keys. All arguments
 * pass unchanged to the base.
 */
using System;
using Yummy.Client.DataStore;
using Yummy.Logging;
using Yummy.Picking;
using Yummy.Sync;

namespace Yummy.Client.Sync
{
    public class TeamSyncSlave : TimeframeSyncSlave<Team,(Int32 teamNo, DateTime timeCreated, Int32 empId)>
    {
        public TeamSyncSlave(ISeriousDatastore<Team> store, ISeriousMemoryStore<Team,(Int32 teamNo, DateTime timeCreated, Int32 empId)> memstore, YummyWebApiClient webApiClient, ITimeframeQuery<Team> query, ILoggerFacade logger, TimeSpan maxTimeOffline, TimeSpan refreshPeriod, TimeSpan keepWindow, String title) : base(store, memstore, webApiClient, query, logger, maxTimeOffline, refreshPeriod, keepWindow, title)
        {
        }
    }
}
