/*
 * Each method builds a GET path under "performance" and returns what the client's GetAsync
 * deserialises, with no result wrapping. A day is sent as yyyy-MM-dd, and a week as its start and
 * end dates in two path segments. Warnings can be read for a day, a week or since a day, and
 * pending warnings for a day, a week or with no date at all. The tray, punnet and empty-tray
 * packer reads each take a single day.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Yummy.List;
using Yummy.Performance;
using Yummy.Types;

namespace Yummy.Client.Performance;

/// <summary>
/// Packer performance, warnings and warning types from the "performance" endpoint.
/// </summary>
public class PerformanceWebQuery(YummyWebApiClient api) : IPerformanceQuery
{
    const string path = "performance";
    private readonly YummyWebApiClient webapi = api;

    public async Task<IEnumerable<EmptyTrayPacker>> GetEmptyTrayPackersAsync(DateTime day)
    {
        return await webapi.GetAsync<IEnumerable<EmptyTrayPacker>>($"{path}/emptytraypackers/{day:yyyy-MM-dd}");
    }

    public async Task<IEnumerable<TrayPackerDetail>> GetTrayPackerDetailAsync(DateTime day)
    {
        return await webapi.GetAsync<IEnumerable<TrayPackerDetail>>($"{path}/traypackers/{day:yyyy-MM-dd}");
    }

    public async Task<IEnumerable<PerfPackerPunnet>> GetPunnetPackerPerformanceAsync(DateTime day)
    {
        return await webapi.GetAsync<IEnumerable<PerfPackerPunnet>>($"{path}/punnetpackers/{day:yyyy-MM-dd}");
    }

    public async Task<IEnumerable<Warning>> GetWarningsAsync(DateTime day)
    {
        return await webapi.GetAsync<IEnumerable<Warning>>($"{path}/warnings/{day:yyyy-MM-dd}");
    }

    /// <summary>
    /// Same route as the day overload, told apart by a second date segment: the week's start and
    /// end both go in the path.
    /// </summary>
    public async Task<IEnumerable<Warning>> GetWarningsAsync(YummyWeek week)
    {
        return await webapi.GetAsync<IEnumerable<Warning>>($"{path}/warnings/{week.StartDate:yyyy-MM-dd}/{week.EndDate:yyyy-MM-dd}");
    }

    /// <summary>
    /// Only the day of since is sent, so any time of day is dropped.
    /// </summary>
    public async Task<IEnumerable<Warning>> GetWarningsSinceAsync(DateTime since)
    {
        return await webapi.GetAsync<IEnumerable<Warning>>($"{path}/warnings/since/{since:yyyy-MM-dd}");
    }

    public async Task<IEnumerable<WarningType>> GetWarningTypesAsync()
    {
        return await webapi.GetAsync<IEnumerable<WarningType>>($"{path}/warningtypes");
    }

    public async Task<IEnumerable<Warning>> GetPendingWarningsAsync(DateTime day)
    {
        return await webapi.GetAsync<IEnumerable<Warning>>($"{path}/warnings/pending/{day:yyyy-MM-dd}");
    }

    public async Task<IEnumerable<Warning>> GetPendingWarningsAsync(YummyWeek week)
    {
        return await webapi.GetAsync<IEnumerable<Warning>>($"{path}/warnings/pending/{week.StartDate:yyyy-MM-dd}/{week.EndDate:yyyy-MM-dd}");
    }

    /// <summary>
    /// With no date segment the request is not limited to a day or week.
    /// </summary>
    public async Task<IEnumerable<Warning>> GetPendingWarningsAsync()
    {
        return await webapi.GetAsync<IEnumerable<Warning>>($"{path}/warnings/pending");
    }
}
