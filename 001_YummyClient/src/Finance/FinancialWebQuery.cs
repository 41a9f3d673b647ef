/*
 * Fetches finance reports from the web API under "finance", one GET per report, with the season
 * year or week range and the refresh flag as path segments. A failed result gives an empty
 * sequence, so callers cannot tell it apart from having no data. Timeouts are passed per report,
 * from 120 to 360.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Yummy.Financial;
using Yummy.Types;

namespace Yummy.Client.Finance;

public class FinancialWebQuery(YummyWebApiClient api, bool refresh) : IFinancialQuery
{
    /// <summary>
    /// Fixed at construction and appended as the last segment of every query.
    /// </summary>
    private readonly bool refresh = refresh;
    const string path = "finance";
    private readonly YummyWebApiClient webapi = api;

    public async Task<IEnumerable<CultivarIncome>> GetCultivarIncomeAsync(YummySeason season)
    {
        // For a season starting in 2023 with refresh false, the path is
        // "finance/cultivarincome/2023/False", since bool formats as "True" or "False".
        var q = $"{path}/cultivarincome/{season.SeasonStartDate.Year}/{refresh}";
        ResultMessage<IEnumerable<CultivarIncome>> result = await webapi.GetResultMessageAsync<IEnumerable<CultivarIncome>>(q, timeout: 180);
        if (result.Success) return result.Result;
        return [];
    }

    public async Task<IEnumerable<DailyPickingPay>> GetDailyPickingPayAsync(YummySeason season)
    {
        var q = $"{path}/dailypickingpay/{season.SeasonStartDate.Year}/{refresh}";
        ResultMessage<IEnumerable<DailyPickingPay>> result = await webapi.GetResultMessageAsync<IEnumerable<DailyPickingPay>>(q, timeout: 120);
        if (result.Success) return result.Result;
        return [];
    }

    public async Task<IEnumerable<ProductionSummaryWeek>> GetProductionSummaryWeeklyAsync(YummyWeek startWeek, YummyWeek endWeek)
    {
        // Both bounds are sent as year and week pairs, start first, then end.
        var q = $"{path}/productionsummaryweekly/{startWeek.Year}/{startWeek.Week}/{endWeek.Year}/{endWeek.Week}/{refresh}";
        ResultMessage<IEnumerable<ProductionSummaryWeek>> result = await webapi.GetResultMessageAsync<IEnumerable<ProductionSummaryWeek>>(q, timeout: 360);
        if (result.Success) return result.Result;
        return [];
    }

    public async Task<IEnumerable<SalesTotalsWeek>> GetSalesTotalsWeeklyAsync(YummyWeek startWeek, YummyWeek endWeek)
    {
        var q = $"{path}/salestotalsweekly/{startWeek.Year}/{startWeek.Week}/{endWeek.Year}/{endWeek.Week}/{refresh}";
        ResultMessage<IEnumerable<SalesTotalsWeek>> result = await webapi.GetResultMessageAsync<IEnumerable<SalesTotalsWeek>>(q, timeout: 180);
        if (result.Success) return result.Result;
        return [];
    }
}
