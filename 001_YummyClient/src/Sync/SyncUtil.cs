using System;
using Yummy.Sync;
using Yummy.Client;
using System.Net;
using Nito.AsyncEx;
namespace Yummy.Client.Sync
{
    public static class SyncUtil
    {
        /// <summary>
        /// Server time minus device time at the last successful check, e.g. server 12:00:05 and
        /// device 12:00:00 give +5s. Null until the first successful check.
        /// </summary>
        public static TimeSpan? ClockAdjustment { get; set; } // how far behind the client clock lags the server
        /// <summary>
        /// Set after every attempt, successful or not, so a failed check still waits the full
        /// refresh interval before retrying.
        /// </summary>
        public static DateTimeOffset? LastClockCheck { get; set; } // nulled when client offline
        public static AsyncLock ClockMutex { get; } = new AsyncLock();
        private const int ServerTimeRefreshMinutes = 60; // every X minutes we'll attempt to recheck the server time


        /// <summary>
        /// Overload with no API client; the null client goes on to GetCurrentServerTime.
        /// </summary>
        public static Task<SyncerStatus> WotsMyStatus(this ISyncSlave syncer, Exception exception = null!)
            => WotsMyStatus(syncer, null!, exception);

        public static async Task<SyncerStatus> WotsMyStatus(this ISyncSlave syncer, YummyWebApiClient webapi, Exception exception = null!)
        {
            if (exception != null) // put this down here 
            {
                try
                {
                    // Only an HTTP 401 inside a WebException is treated as Errored; every other
                    // exception falls through to the time-based status.
                    if ((exception as WebException)?.Status == WebExceptionStatus.ProtocolError)
                    {
                        var errorResponse = (exception as WebException)?.Response as System.Net.HttpWebResponse;
                        if (errorResponse != null)
                        {
                            if (errorResponse.StatusCode == System.Net.HttpStatusCode.Unauthorized) // we should consider auth/ip block perpetually offline
                            {
                                return SyncerStatus.Errored; // but only in this scenario
                            }
                        }
                    }
                }
                catch { }
                
            }

            DateTimeOffset? lastSyncTime = await syncer.GetLastSyncTime();
            // A slave that has never synced is reported Disconnected.
            if (lastSyncTime == null)
            {
                return SyncerStatus.Disconnected;
            }

            // so, server time is calculated by device time            
            // plus some adjustment for the difference between the device clock and the server clock
            TimeSpan timeSinceLastSyncAttempt = await GetCurrentServerTime(webapi) - (DateTimeOffset)lastSyncTime;            
            // A slave with zero allowed offline time is always reported Disconnected here, however
            // recent its sync.
            if (syncer.RequiresPermanentConnection)
            {
                return SyncerStatus.Disconnected;
            }
            else 
            {
                // The offline limit is checked before the refresh period, so exceeding both yields
                // Disconnected, not OutOfDate.
                bool exceededAllowableLatency = timeSinceLastSyncAttempt >= syncer.MaxTimeOffline;
                bool timeForRefresh = timeSinceLastSyncAttempt >= syncer.RefreshPeriod;
                if (exceededAllowableLatency)
                {
                    return SyncerStatus.Disconnected;
                }
                else if (timeForRefresh)
                {
                    return SyncerStatus.OutOfDate;
                }
                else
                {
                    return SyncerStatus.Online;
                }
            }
        }

        public static async Task<DateTimeOffset> GetCurrentServerTime(YummyWebApiClient webapi)
        {
            // to get the current server time, the client/master needs to contact its server
			// the server will always serve the current server time
			// So, we need to record the difference between server time and device time.
			// Then we can apply this difference at anytime and know the server time without contacting the server (save bandwidth, periodic enough)
            if (LastClockCheck == null || LastClockCheck.Value.AddMinutes(ServerTimeRefreshMinutes) < DateTimeOffset.Now)
            {
                // Repeated check inside the lock so that callers queued behind the first one don't
                // each contact the server.
                using (await ClockMutex.LockAsync())
                {
                    // double locking to make sure if it was locked while someone was opening the lock we dont request twice
                    if (LastClockCheck == null || LastClockCheck.Value.AddMinutes(ServerTimeRefreshMinutes) < DateTimeOffset.Now)
                    {
                        await TryGetServerTime(webapi);
                    }
                }
                
            }
            if (ClockAdjustment == null)
            {
                //if we are offline, heres the estimate! server time = device time
                return DateTimeOffset.Now; 
            }
            // Example: device 09:00 with adjustment +2m gives an estimated server time of 09:02.
            return DateTimeOffset.Now.Add((TimeSpan)ClockAdjustment);
        }

        private static async Task TryGetServerTime(YummyWebApiClient webapi)
        {
            var deviceTime = DateTimeOffset.Now;
            try{
                // The device time is taken before the request, so network latency is counted in
                // the offset.
                var serverTime = await webapi.GetAsync<DateTimeOffset>("app/serverTime", 30);
                ClockAdjustment = serverTime - deviceTime;
            }catch{}
            // Recorded on failure too, and ClockAdjustment keeps its last value, so an old offset
            // can stay in use while offline.
            LastClockCheck = deviceTime;
        }
    }
}
