/*
 * Builds GET paths under "picking" and returns what the client's GetAsync deserialises, with no
 * result wrapping. Dates go in as yyyy-MM-dd. The pick rate has a one-day form keyed by division
 * and location and a two-date period form. Weigh-in stats likewise come for one day or a period,
 * and tray history is looked up by tray number with a result limit.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Yummy.Picking;

namespace Yummy.Client.Picking;

/// <summary>
/// Picking rates, pay-bys, picker times, weigh-in stats and tray history from the "picking"
/// endpoint.
/// </summary>
public class PickingWebQuery(YummyWebApiClient api) : IPickingQuery
{
    const string path = "picking";
    private readonly YummyWebApiClient webapi = api;

    public async Task<IEnumerable<DailyPickRate>> GetPickRateAsync(DateTime date, string divisionCode, int locationId)
    {
        // The division code is escaped because it is free text, while the location id goes in as a
        // number. The path is date, division, location, which gives it one more segment than the
        // period route.
        return await webapi.GetAsync<IEnumerable<DailyPickRate>>($"{path}/rate/{date:yyyy-MM-dd}/{Uri.EscapeDataString(divisionCode)}/{locationId}");
    }

    public async Task<IEnumerable<DailyPickRate>> GetPickRatesForPeriodAsync(DateTime startDate, DateTime endDate)
    {
        // Two dates under the same "rate" prefix, start then end.
        return await webapi.GetAsync<IEnumerable<DailyPickRate>>($"{path}/rate/{startDate:yyyy-MM-dd}/{endDate:yyyy-MM-dd}");
    }

    public async Task<IEnumerable<(int Id, string Description, int ActivityId, string Activity)>> GetPayBysAsync()
    {
        // Pay-bys take no date, so the same list is returned for any day.
        return await webapi.GetAsync<IEnumerable<(int Id, string Description, int ActivityId, string Activity)>>($"{path}/paybys");
    }

    public async Task<IEnumerable<PickerTime>> GetPickerTimesAsync(DateTime pickDate)
    {
        return await webapi.GetAsync<IEnumerable<PickerTime>>($"{path}/pickertimes/{pickDate:yyyy-MM-dd}");
    }

    public async Task<IEnumerable<PickingWeighInStats>> GetWeighInStatsAsync(DateTime pickDate)
    {
        return await webapi.GetAsync<IEnumerable<PickingWeighInStats>>($"{path}/weighins/{pickDate:yyyy-MM-dd}");
    }

    public async Task<IEnumerable<PickingWeighInStats>> GetWeighInStatsPeriodAsync(DateTime startDate, DateTime endDate)
    {
        return await webapi.GetAsync<IEnumerable<PickingWeighInStats>>($"{path}/weighins/{startDate:yyyy-MM-dd}/{endDate:yyyy-MM-dd}");
    }

    public async Task<IEnumerable<TrayHistory>> GetPickingTrayHistory(int trayNumber, int limit = 1)
    {
        // The limit goes in the query string, and by default only one entry (limit=1) is asked
        // for.
        return await webapi.GetAsync<IEnumerable<TrayHistory>>($"{path}/trayhistory/{trayNumber}?limit={limit}");
    }
}
