/*
 * Calls the punnetissue web API, putting dates into the route as yyyy-MM-dd. Session queries POST
 * the session variables and pass the raw ResultMessage back, so callers can see a failure. Most
 * week, report and dashboard queries turn a failure into an empty collection, null or
 * PayRunState.Unknown. The pull, period and deletion calls give back ResultMessage for the regular
 * and timeframe query interfaces.
 */
using System.Dynamic;
using Yummy.Packing.PunnetIssue;
using Yummy.Payroll;
using Yummy.Performance;
using Yummy.Serialisation;
using Yummy.Sync;
using Yummy.Types;

namespace Yummy.Client.Packing.PunnetIssue;

public class PunnetIssueWebQuery(YummyWebApiClient api)
    : IPunnetIssueQuery, IRegularQuery<PackingPunnet, Guid>, ITimeframeQuery<PackingPunnet>
{
    /// <summary>
    /// Route prefix for the interpolated routes; some methods spell out "punnetissue" literally
    /// instead.
    /// </summary>
    private const string path = "punnetissue";
    private readonly YummyWebApiClient webapi = api;

    public async Task<ResultMessage<IEnumerable<PackingPunnet>>> GetPackingPunnetsAsync(WorkSessionVars sessionVars)
    {
        return await webapi.PostAsync<WorkSessionVars, IEnumerable<PackingPunnet>>(
            "punnetissue/packingpunnetsession", sessionVars
        );
    }

    public Task<ResultMessage<IEnumerable<PackingPunnet>>> GetPreviousClosingsAsync(WorkSessionVars sessionVars)
    {
        return webapi.PostAsync<WorkSessionVars, IEnumerable<PackingPunnet>>(
            "punnetissue/sessionpreviousclosings", sessionVars
        );
    }

    public Task<ResultMessage<IEnumerable<PackingPunnet>>> GetDuplicatesAsync(WorkSessionVars sessionVars)
    {
        return webapi.PostAsync<WorkSessionVars, IEnumerable<PackingPunnet>>(
            "punnetissue/sessiondupesbug", sessionVars
        );
    }

    public async Task<PayRunState> GetPayRunStateAsync(YummyWeek week)
    {
        var result = await webapi.GetResultMessageAsync<PayRunState>($"{path}/payrunstate/{week.Date:yyyy-MM-dd}");
        // A failed call and a genuinely unknown state both come back as PayRunState.Unknown.
        return result.Success ? result.Result : PayRunState.Unknown;
    }

    public async Task<IEnumerable<object>> GetPackedVsSoldAsync(YummyWeek week)
    {
        var result = await webapi.GetResultMessageAsync<IEnumerable<ExpandoObject>>($"{path}/comparetosold/{week.Date:yyyy-MM-dd}");
        // Rows come back as dynamic ExpandoObject values and are exposed as plain objects; this
        // checks Success, not SuccessWithValue.
        return result.Success ? result.Result.ToArray() : new List<object>();
    }

    public async Task<IEnumerable<PackerTotal>> GetPackerTotalsAsync(DateTime start, DateTime end)
    {
        var result = await webapi.GetExpectResultMessageAsync<IEnumerable<PackerTotal>>($"{path}/totals/{start:yyyy-MM-dd}/{end:yyyy-MM-dd}");
        // ToArray materialises the result, so callers can enumerate it repeatedly without touching
        // the response again.
        return result.SuccessWithValue ? result.Result.ToArray() : new List<PackerTotal>();
    }

    public async Task<IEnumerable<PunnetPackingDashboardRow>> GetPunnetPackingDashboardAsync(PunnetPackingDashboardRequest request)
    {
        var result = await webapi.PostAsync<PunnetPackingDashboardRequest, IEnumerable<PunnetPackingDashboardRow>>(
            "punnetissue/dashboard",
            request
        );
        return result.SuccessWithValue ? result.Result.ToArray() : new List<PunnetPackingDashboardRow>();
    }

    public async Task<IEnumerable<PunnetPackingDashboardDetailRow>> GetPunnetPackingDashboardDetailAsync(PunnetPackingDashboardRequest request)
    {
        var result = await webapi.PostAsync<PunnetPackingDashboardRequest, IEnumerable<PunnetPackingDashboardDetailRow>>(
            "punnetissue/dashboard/detail",
            request
        );
        return result.SuccessWithValue ? result.Result.ToArray() : new List<PunnetPackingDashboardDetailRow>();
    }

    public async Task<IEnumerable<PunnetPackingSeasonPerformanceDay>> GetPunnetPackingSeasonPerformanceAsync(PunnetPackingSeasonPerformanceRequest request)
    {
        var result = await webapi.PostAsync<PunnetPackingSeasonPerformanceRequest, IEnumerable<PunnetPackingSeasonPerformanceDay>>(
            "punnetissue/performance/season",
            request
        );
        return result.SuccessWithValue ? result.Result.ToArray() : new List<PunnetPackingSeasonPerformanceDay>();
    }

    public async Task<PunnetPackingSeasonPerformanceWindowRead> GetPunnetPackingSeasonPerformanceWindowAsync(YummySeason season)
    {
        // The route holds only the year of the season start date; the extra 180 argument is passed
        // through unchanged.
        var result = await webapi.GetResultMessageAsync<PunnetPackingSeasonPerformanceWindowRead>(
            $"{path}/performance/season/window/{season.SeasonStartDate.Year}",
            180
        );

        // Callers must handle null, which this returns when the call fails.
        return result.SuccessWithValue ? result.Result : null;
    }

    public async Task<IEnumerable<PackingPunnet>> GetPackingPunnetsAsync(YummyWeek week)
    {
        var result = await webapi.GetExpectResultMessageAsync<IEnumerable<PackingPunnet>>(
            $"{path}/packingpunnetweek/{week.Date:yyyy-MM-dd}");
        return result.SuccessWithValue ? result.Result.ToArray() : new List<PackingPunnet>();
    }

    public async Task<IEnumerable<PackingPunnet>> GetOpeningsAsync(YummyWeek week)
    {
        var result = await webapi.GetResultMessageAsync<IEnumerable<PackingPunnet>>("punnetissue/openings/" + week.Date.ToString("yyyy-MM-dd"));
        // Returns the deserialised sequence as is, with no ToArray copy, unlike the week query
        // above.
        return result.SuccessWithValue ? result.Result : new List<PackingPunnet>();
    }

    public async Task<IEnumerable<PackingPunnet>> GetClosingsAsync(YummyWeek week)
    {
        var result = await webapi.GetResultMessageAsync<IEnumerable<PackingPunnet>>("punnetissue/closings/" + week.Date.ToString("yyyy-MM-dd"));
        return result.SuccessWithValue ? result.Result : new List<PackingPunnet>();
    }

    public Task<ResultMessage<IEnumerable<PackingPunnet>>> PullChangesAsync(DateTimeOffset sinceModifiedTime, DateTimeOffset windowStart)
    {
        // Only the date part of sinceModifiedTime goes in the route, with its offset sent as
        // hours: a +01:00 offset gives 1 and +05:30 gives 5.5.
        return  webapi.GetExpectResultMessageAsync<IEnumerable<PackingPunnet>>($"{path}/pullchanges/{sinceModifiedTime:yyyy-MM-dd}/{sinceModifiedTime.Offset.TotalHours}/{windowStart:yyyy-MM-dd}");
    }
    
    public Task<ResultMessage<IEnumerable<PackingPunnet>>> GetPeriodAsync(DateTime start, DateTime end)
    {
        return webapi.GetExpectResultMessageAsync<IEnumerable<PackingPunnet>>($"{path}/packingpunnetperiod/{start:yyyy-MM-dd}/{end:yyyy-MM-dd}");
    }

    public Task<ResultMessage<IEnumerable<Guid>>> GetDeletedAsync(DateTimeOffset since)
    {
        // Unlike the pull routes, this keeps the time to the millisecond and asks for a
        // MessagePack response.
        return webapi.GetResultMessageAsync<IEnumerable<Guid>>($"{path}/deletions/{since:yyyy-MM-ddTHH:mm:ss.fff}/{since.Offset.TotalHours}", SerializationMethod.MessagePack);
    }
    public Task<ResultMessage<IEnumerable<PackingPunnet>>> PullSinceAsync(DateTimeOffset since)
    {
        // since.DateTime drops the offset, and the period route keeps only the date. The end is
        // local now plus one day, so records dated today are included.
        return GetPeriodAsync(since.DateTime, DateTime.Now.AddDays(1));
    }
}
