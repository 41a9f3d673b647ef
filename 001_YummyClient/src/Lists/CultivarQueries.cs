using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Yummy.Client.DataStore;
using Yummy.List;
using Yummy.Serialisation;
using Yummy.Types;

namespace Yummy.Client.Lists;

/// <summary>
/// Cultivars from the "cultivar" endpoint, also the cultivar sync query.
/// </summary>
public class CultivarWebQuery(YummyWebApiClient api) : ICultivarQuery, Yummy.Sync.IBasicSyncQuery<Cultivar>
{
    const string path = "cultivar";
    private readonly YummyWebApiClient webapi = api;

    public async Task<IEnumerable<Cultivar>> GetAllAsync()
    {
        return await webapi.GetAsync<IEnumerable<Cultivar>>($"{path}/");
    }

    public async Task<ResultMessage<IEnumerable<Cultivar>>> PullAllAsync()
    {
        return await webapi.GetResultMessageAsync<IEnumerable<Cultivar>>(path, SerializationMethod.Newtonsoft);
    }
}

/// <summary>
/// Cultivars from the local store that the cultivar syncer fills, keyed by cultivar guid.
/// </summary>
public class CultivarLocalQuery(IBasicDatastore<Cultivar> datastore, IMemoryStore<Cultivar, Guid> memstore)
    : SimpleLocalQuery<Cultivar, Guid>(datastore, memstore), ICultivarQuery
{
}
