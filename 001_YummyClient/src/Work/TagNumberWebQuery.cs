using System.Collections.Generic;
using System.Threading.Tasks;
using Yummy.Serialisation;
using Yummy.Types;
using Yummy.Work;

namespace Yummy.Client.Work;

/// <summary>
/// Workers' tag numbers from the "tagnumber" endpoint, also the tag number sync query.
/// </summary>
public class TagNumberWebQuery(YummyWebApiClient api) : Yummy.Sync.IBasicSyncQuery<TagNumber>
{
    const string path = "tagnumber";
    private readonly YummyWebApiClient webapi = api;

    public async Task<ResultMessage<IEnumerable<TagNumber>>> PullAllAsync()
    {
        return await webapi.GetResultMessageAsync<IEnumerable<TagNumber>>(path, SerializationMethod.Newtonsoft);
    }
}
