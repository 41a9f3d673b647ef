/*
 * Reads locations from the web API under "location": all of them, the sync list, or the ids active
 * between two dates.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Yummy.List;
using Yummy.Serialisation;
using Yummy.Types;

namespace Yummy.Client.Lists;

public class LocationWebQuery(YummyWebApiClient api) : ILocationQuery, Yummy.Sync.IBasicSyncQuery<Location>
{
    const string path = "location";
    private readonly YummyWebApiClient webapi = api;


    public async Task<IEnumerable<int>> GetActiveAsync(DateTime startDate, DateTime endDate)
    {
        // Both dates are sent as year-month-day path segments, and any time of day is dropped.
        return await webapi.GetAsync<IEnumerable<int>>($"{path}/active/{startDate:yyyy-MM-dd}/{endDate:yyyy-MM-dd}");
    }

    public async Task<IEnumerable<Location>> GetAllAsync()
    {
        return await webapi.GetAsync<IEnumerable<Location>>($"{path}/");
    }

    /// <summary>
    /// Explicit interface implementation, so it can only be called through
    /// IBasicSyncQuery&lt;Location&gt;.
    /// </summary>
    async Task<ResultMessage<IEnumerable<Location>>> Yummy.Sync.IBasicSyncQuery<Location>.PullAllAsync()
    {
        return await webapi.GetResultMessageAsync<IEnumerable<Location>>(path, SerializationMethod.Newtonsoft);
    }
}
