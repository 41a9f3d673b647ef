/*
 * Fetches daily picking statistics from the web API under the "pickstats" route, either for a
 * whole season or for a date range. Passing refresh appends "/refresh" to the route. A failed
 * ResultMessage becomes an empty list, so callers cannot tell a failure from a period with no
 * picking. There is no try/catch here, unlike CageWebQuery.
 */
using Yummy.App;
using Yummy.Logging;
using Yummy.Picking;
using Yummy.Serialisation;
using Yummy.Types;

namespace Yummy.Client.Picking;

public class DailyPickingWebQuery : ICachedSeasonQuery<DailyPickingStats>
{
    private const string statsPath = "pickstats";
    private readonly YummyWebApiClient webapi;
    public DailyPickingWebQuery(YummyWebApiClient api)
    {
        this.webapi = api;
    }

    public async Task<IEnumerable<DailyPickingStats>> GetSeasonAsync(YummySeason season, bool refresh)
    {
        var extra = refresh ? "/refresh" : "";
        // The season is identified only by the year of its start date.
        var results = await this.webapi.GetResultMessageAsync<IEnumerable<DailyPickingStats>>($"{statsPath}/dailystatsseason/{season.SeasonStartDate.Year}{extra}");
        if (results.Success)
        {
            return results.Result;
        }
        else
        {
            return new List<DailyPickingStats>();
        }
    }

    public async Task<IEnumerable<DailyPickingStats>> GetDateRangeAsync(DateTime startDate, DateTime endDate, bool refresh)
    {
        var extra = refresh ? "/refresh" : "";
        // The dates are formatted without a time of day, so the time parts of startDate and
        // endDate are not sent.
        var results = await this.webapi.GetResultMessageAsync<IEnumerable<DailyPickingStats>>($"{statsPath}/dailystats/{startDate:yyyy-MM-dd}/{endDate:yyyy-MM-dd}{extra}");
        if (results.Success)
        {
            return results.Result;
        }
        else
        {
            return new List<DailyPickingStats>();
        }
    }
}
