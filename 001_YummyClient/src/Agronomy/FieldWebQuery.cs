using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Yummy.Agronomy;
using Yummy.Serialisation;
using Yummy.Types;

namespace Yummy.Client.Agronomy;

/// <summary>
/// Fields, field summaries and field rows from the "field" endpoint. As the field summary sync
/// query it pulls the summaries of the fields current now.
/// </summary>
public class FieldWebQuery(YummyWebApiClient api) : IFieldQuery, Yummy.Sync.IBasicSyncQuery<FieldSummary>
{
    const string path = "field";
    private readonly YummyWebApiClient webapi = api;

    public async Task<IEnumerable<Field>> GetFieldsAsync(YummySeason season)
    {
        return await webapi.GetAsync<IEnumerable<Field>>($"{path}/season/{season.StartDate:yyyy-MM-dd}/{season.EndDate:yyyy-MM-dd}");
    }

    public async Task<ResultMessage<IEnumerable<FieldSummary>>> GetFieldSummariesAsync(YummySeason season)
    {
        return await webapi.GetResultMessageAsync<IEnumerable<FieldSummary>>($"{path}/summary/{season.StartDate:yyyy-MM-dd}/{season.EndDate:yyyy-MM-dd}");
    }

    public async Task<IEnumerable<FieldRow>> GetFieldRowsAsync(DateTime asOfDate)
    {
        return await webapi.GetAsync<IEnumerable<FieldRow>>($"{path}/rows/{asOfDate:yyyy-MM-dd}");
    }

    public async Task<ResultMessage<IEnumerable<FieldSummary>>> PullAllAsync()
    {
        return await webapi.GetResultMessageAsync<IEnumerable<FieldSummary>>($"{path}/all/current-summary", SerializationMethod.Newtonsoft);
    }
}
