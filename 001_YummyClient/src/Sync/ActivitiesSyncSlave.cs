/*
 * Adapts the generic basic sync slave to timesheet activities keyed by int, adding no behaviour of
 * its own: the constructor passes every argument straight to the base class.
 */
using System;
using Yummy.Client.DataStore;
using Yummy.Logging;
using Yummy.Sync;
using Yummy.Work;


namespace Yummy.Client.Sync
{
    public class ActivitiesSyncSlave :
        BasicSyncSlave<TimesheetActivity, int>
    {
        public ActivitiesSyncSlave(
            ActivitiesDatastore store,
            ActivitiesMemoryStore memstore,
            YummyWebApiClient apiClient,
            IBasicSyncQuery<TimesheetActivity> webQuery,
            ILoggerFacade logger,
            TimeSpan maxTimeOffline,
            TimeSpan refreshPeriod,
            string title)
            : base(store, memstore, apiClient, webQuery, logger, maxTimeOffline, refreshPeriod, title)
        {
        }
    }
}
