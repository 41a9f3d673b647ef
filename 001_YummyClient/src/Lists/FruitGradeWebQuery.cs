using Yummy.List;
using Yummy.Serialisation;
using Yummy.Types;

namespace Yummy.Client.Lists;

/// <summary>
/// Web-backed fruit grade lookups using the "fruitgrade" endpoint, also the grade sync query.
/// </summary>
public class FruitGradeWebQuery(YummyWebApiClient api) : IFruitGradeQuery, Yummy.Sync.IBasicSyncQuery<FruitGrade>
{
    const string path = "fruitgrade";
    private readonly YummyWebApiClient webapi = api;

    public async Task<IEnumerable<FruitGrade>> GetAllAsync()
    {
        return await webapi.GetAsync<IEnumerable<FruitGrade>>($"{path}/");
    }

    public async Task<ResultMessage<IEnumerable<FruitGrade>>> PullAllAsync()
    {
        return await webapi.GetResultMessageAsync<IEnumerable<FruitGrade>>(path, SerializationMethod.Newtonsoft);
    }
}
