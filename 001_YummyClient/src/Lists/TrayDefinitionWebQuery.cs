/*
 * Pulls every tray definition from the traydefinition endpoint as a ResultMessage, deserialised
 * with Newtonsoft, for the tray definition sync; it offers no other lookup.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Yummy.Picking;
using Yummy.Serialisation;
using Yummy.Types;

namespace Yummy.Client.Lists;

/// <summary>
/// The tray definition sync query, on the "traydefinition" endpoint.
/// </summary>
public class TrayDefinitionWebQuery(YummyWebApiClient api) : Yummy.Sync.IBasicSyncQuery<TrayDefinition>
{
    const string path = "traydefinition";
    private readonly YummyWebApiClient webapi = api;

    public async Task<ResultMessage<IEnumerable<TrayDefinition>>> PullAllAsync()
    {
        return await webapi.GetResultMessageAsync<IEnumerable<TrayDefinition>>(path, SerializationMethod.Newtonsoft);
    }
}
