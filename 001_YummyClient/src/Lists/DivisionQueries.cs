using System.Collections.Generic;
using System.Threading.Tasks;
using Yummy.Client.DataStore;
using Yummy.List;
using Yummy.Serialisation;
using Yummy.Types;

namespace Yummy.Client.Lists;

/// <summary>
/// Divisions from the "division" endpoint, also the division sync query.
/// </summary>
public class DivisionWebQuery(YummyWebApiClient api) : IDivisionQuery, Yummy.Sync.IBasicSyncQuery<Division>
{
    const string path = "division";
    private readonly YummyWebApiClient webapi = api;

    public async Task<IEnumerable<Division>> GetAllAsync()
    {
        return await webapi.GetAsync<IEnumerable<Division>>($"{path}/");
    }

    public async Task<ResultMessage<IEnumerable<Division>>> PullAllAsync()
    {
        return await webapi.GetResultMessageAsync<IEnumerable<Division>>(path, SerializationMethod.Newtonsoft);
    }
}

/// <summary>
/// Divisions from the local store that the division syncer fills, keyed by division code.
/// </summary>
public class DivisionLocalQuery(IBasicDatastore<Division> datastore, IMemoryStore<Division, string> memstore)
    : SimpleLocalQuery<Division, string>(datastore, memstore), IDivisionQuery
{
}
