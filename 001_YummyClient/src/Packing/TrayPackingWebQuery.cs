using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Yummy.Packing;
using Yummy.Types;

namespace Yummy.Client.Packing;

/// <summary>
/// Packed trays from the "packing/trays" endpoint: a period's trays, its double scans, and the
/// trays packed against those sold by batch number.
/// </summary>
public class TrayPackingWebQuery(YummyWebApiClient api) : ITrayPackingQuery
{
    const string path = "packing/trays";
    private readonly YummyWebApiClient webapi = api;

    public async Task<IEnumerable<(string BatchNumber, int TotalTrays, int TotalSold)>> GetPackedVsSoldAsync(DateTime startDate, DateTime endDate)
    {
        return await webapi.GetAsync<IEnumerable<(string BatchNumber, int TotalTrays, int TotalSold)>>($"{path}/packedvssold/{startDate:yyyy-MM-dd}/{endDate:yyyy-MM-dd}");
    }

    public async Task<IEnumerable<PackedTray>> GetDoubleScansAsync(DateTime startDate, DateTime endDate)
    {
        return await webapi.GetAsync<IEnumerable<PackedTray>>($"{path}/doublescans/{startDate:yyyy-MM-dd}/{endDate:yyyy-MM-dd}");
    }

    public async Task<ResultMessage<IEnumerable<PackedTray>>> GetPeriodAsync(DateTime startDate, DateTime endDate)
    {
        return await webapi.GetResultMessageAsync<IEnumerable<PackedTray>>($"{path}/{startDate:yyyy-MM-dd}/{endDate:yyyy-MM-dd}");
    }
}
