/*
 * Caches organisation config and app settings per calendar day, so repeated lookups for the same
 * date query the backing stores once. Keys are the DateOnly of the requested time, so any time
 * within a day shares one entry. LoadPeriod prefetches a date range through the async getters. The
 * Sync getters then serve from the cache, or block on the query for a day that was not loaded.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Yummy.App;
using Yummy.Central;
using Yummy.Types;

namespace ZensaRix.Performance.PerfPeriod
{
    //  class for optimized loading of configuration and settings data
    public class ConfigAndSettingsCache
    {
        private readonly IOrgConfigQuery configQuery;
        private readonly IAppSettingsQuery settingsQuery;
        /// <summary>
        /// One entry per day; a day whose query returned null is never stored.
        /// </summary>
        Dictionary<DateOnly, OrgConfig> configCache = [];
        Dictionary<DateOnly, FMSAppSettings> settingsCache = [];

        public ConfigAndSettingsCache(IOrgConfigQuery configQuery, IAppSettingsQuery settingsQuery)
        {
            this.configQuery = configQuery;
            this.settingsQuery = settingsQuery;
        }

        public async Task<OrgConfig> GetConfig(DateTime date)
        {
            var cacheKey = DateOnly.FromDateTime(date);
            if (!configCache.ContainsKey(cacheKey))
            {
                var config = await configQuery.GetCurrentConfig(date);
                // When the query yields null, nothing is cached and the lookup below throws
                // KeyNotFoundException.
                if (config != null)
                    configCache.Add(cacheKey, config);
            }
            return configCache[cacheKey];
        }
        public async Task<FMSAppSettings> GetSettings(DateTime date)
        {
            var cacheKey = DateOnly.FromDateTime(date);
            if (!settingsCache.ContainsKey(cacheKey))
            {
                // Caches the Result of the returned object rather than the object itself.
                var settings = await settingsQuery.GetFMSSettings(date);
                if (settings != null)
                    settingsCache.Add(cacheKey, settings.Result);
            }
            return settingsCache[cacheKey];
        }

        public async Task LoadPeriod(DateTime startDate, DateTime endDate)
        {
            // Starts at midnight, so the loop includes endDate's own day for any time of day on
            // it.
            var date = startDate.Date;
            var tasks = new List<Task>();
            // i counts days, and a wait happens when the value before the increment is a multiple
            // of batchSize. For seven days that means waits after days 1, 4 and 7, so after the
            // first day at most three days of queries run at once.
            var i = 0;
            var batchSize = 3;
            while (date <= endDate)
            {
                var t1 = GetConfig(date);
                tasks.Add(t1);
                var t2 = GetSettings(date);
                tasks.Add(t2);
                date = date.AddDays(1);
                if (i++ % batchSize == 0)
                {
                    // Wait for all tasks to complete
                    await Task.WhenAll(tasks);
                    tasks.Clear();
                }
            }
            // Awaits the leftover partial batch. For example, a five-day range waits after days 1
            // and 4, then here for day 5.
            if (tasks.Any())
            {
                await Task.WhenAll(tasks);
            }
        }

        public OrgConfig GetConfigSync(DateTime date)
        {
            var cacheKey = DateOnly.FromDateTime(date);
            if (!configCache.ContainsKey(cacheKey))
            {
                // Blocks the caller until the query finishes, for callers that cannot await.
                var config = configQuery.GetCurrentConfig(date).Result;
                if (config != null)
                    configCache.Add(cacheKey, config);
            }
            return configCache[cacheKey];
        }
        public FMSAppSettings GetSettingsSync(DateTime date)
        {
            var cacheKey = DateOnly.FromDateTime(date);
            if (!settingsCache.ContainsKey(cacheKey))
            {
                var settings = settingsQuery.GetFMSSettings(date).Result;
                if (settings != null)
                    settingsCache.Add(cacheKey, settings.Result);
            }
            return settingsCache[cacheKey];
        }
    }
}
