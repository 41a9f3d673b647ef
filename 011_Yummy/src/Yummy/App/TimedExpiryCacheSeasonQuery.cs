/*
 * Wraps a season query with a cache store. A season's list is served from the cache while it is
 * fresh; otherwise it is reloaded from the source and saved. A season is reloaded when the caller
 * asks, when the shared last-refresh time is older than the expiry, or when that season's own
 * timestamp is missing or older. Date-range reads always go to the source.
 */
using System.Collections.Concurrent;
using Yummy.Types;

namespace Yummy.App;

public class TimedExpiryCacheSeasonQuery<T> : ICachedSeasonQuery<T>
{
    private DateTime? lastRefresh;
    private readonly ConcurrentDictionary<string, DateTime> seasonRefresh = new ConcurrentDictionary<string, DateTime>();
    private TimeSpan expiry;
    private readonly ISeasonQuery<T> sourceQuery;
    private readonly ICacheStore cache;

    public TimedExpiryCacheSeasonQuery(ISeasonQuery<T> sourceQuery, ICacheStore cache, TimeSpan expiry)
    {
        this.sourceQuery = sourceQuery;
        this.cache = cache;
        this.expiry = expiry;

        lastRefresh = null;
    }

    public async Task<IEnumerable<T>> GetSeasonAsync(YummySeason season, bool refresh)
    {
        // The cache key is the element type name followed by the season's string form.
        string id = typeof(T).Name + season;
        if (refresh == false && isItTimeToRefresh() == false && isSeasonStale(id) == false)
        {
            var old = await cache.GetAsync<List<T>>(id);
            if (old != null)
            {
                return old;
            }
        }

        List<T> sourceResults = (await sourceQuery.GetSeasonAsync(season)).ToList();
        await cache.SetAsync(id, sourceResults);
        // Updating the shared stamp makes every season look fresh to isItTimeToRefresh, so the
        // per-season stamp is what still forces the other seasons to reload.
        lastRefresh = DateTime.Now;
        seasonRefresh[id] = lastRefresh.Value;
        return sourceResults;
    }

    public async Task<IEnumerable<T>> GetDateRangeAsync(DateTime startDate, DateTime endDate, bool refresh)
    {
        return (await sourceQuery.GetDateRangeAsync(startDate, endDate)).ToList();
    }

    private bool isItTimeToRefresh()
    {
        if (lastRefresh == null)
        {
            return true;
        }

        return DateTime.Now > lastRefresh.Value.Add(expiry);
    }

    private bool isSeasonStale(string id)
    {
        return !seasonRefresh.TryGetValue(id, out DateTime stamp) || DateTime.Now > stamp.Add(expiry);
    }
}
