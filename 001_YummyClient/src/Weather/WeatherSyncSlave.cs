/*
 * Syncs weather records through the change-tracking base class, keyed by station id and date, and
 * adds nothing beyond fixing these types.
 */
using System;
using Yummy.Client.DataStore;
using Yummy.Client.Sync;
using Yummy.Logging;
using Yummy.Sync;
using Yummy.Weather;

namespace Yummy.Client.Weather
{
    public class WeatherSyncSlave : TrackableSyncSlave<WeatherRecord, (int stationId, DateTime date)>
    {
        /// <summary>
        /// Every argument is passed to the base constructor unchanged.
        /// </summary>
        public WeatherSyncSlave(IChangeTrackingMergeableDatastore<WeatherRecord> store,
                                IChangeTrackingMergeableMemoryStore<WeatherRecord, (int stationId, DateTime date)> memstore,
                                YummyWebApiClient webApiClient,
                                IChangeTrackingQuery<WeatherRecord> query,
                                ILoggerFacade logger,
                                TimeSpan maxTimeOffline,
                                TimeSpan refreshPeriod, string title) :
            base(store, memstore, webApiClient, query, logger, maxTimeOffline, refreshPeriod, title)
        {
        }



    }
}
