/*
 * Reads fruit sizes from the web API under "fruitsize"; looking up a single size downloads the
 * whole list and then searches it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Yummy.List;
using Yummy.Serialisation;
using Yummy.Types;

namespace Yummy.Client.Lists;

public class FruitSizeWebQuery(YummyWebApiClient api) : IFruitSizeQuery, Yummy.Sync.IBasicSyncQuery<FruitSize>
{
    const string path = "fruitsize";
    private readonly YummyWebApiClient webapi = api;

    public async Task<IEnumerable<FruitSize>> GetAllAsync()
    {
        return await webapi.GetAsync<IEnumerable<FruitSize>>($"{path}/");
    }

    public async Task<FruitSize> GetAsync(string key)
    {
        var all = await GetAllAsync();
        // First throws InvalidOperationException when no size has this Id.
        return all.First(a => a.Id == key);
    }

    public async Task<ResultMessage<IEnumerable<FruitSize>>> PullAllAsync()
    {
        // Returns the result wrapper, read with Newtonsoft, for the sync interface.
        return await webapi.GetResultMessageAsync<IEnumerable<FruitSize>>(path, SerializationMethod.Newtonsoft);
    }
}
