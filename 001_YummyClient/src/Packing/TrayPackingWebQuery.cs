/*
 * Builds GET paths under "packing/trays" and hands them to YummyWebApiClient. Dates go in as
 * yyyy-MM-dd, so only the day of each DateTime reaches the server. PullAfterAsync and
 * PullSinceAsync are the incremental pulls for the syncer, and the rest are reports. The period
 * and pull methods return a ResultMessage, while the packed-vs-sold and double-scan reads return
 * the deserialised list itself.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Yummy.Packing;
using Yummy.Types;

namespace Yummy.Client.Packing;

/// <summary>
/// Packed trays from the "packing/trays" endpoint: a period's trays, its double scans, and the
/// trays packed against those sold by batch number; also the sequence query the packed tray
/// syncer pulls with.
/// </summary>
public class TrayPackingWebQuery(YummyWebApiClient api) : ITrayPackingQuery, Yummy.Sync.ISequenceQuery<PackedTray>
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

    public async Task<ResultMessage<IEnumerable<PackedTray>>> PullAfterAsync(int afterSequenceId, DateTime? since = null)
    {
        // The since filter is optional: afterSequenceId 120 with no since gives
        // "packing/trays/after/120" with no query string.
        var sinceQuery = since.HasValue ? $"?since={since.Value:yyyy-MM-dd}" : "";
        return await webapi.GetResultMessageAsync<IEnumerable<PackedTray>>($"{path}/after/{afterSequenceId}{sinceQuery}");
    }

    public async Task<ResultMessage<IEnumerable<PackedTray>>> PullSinceAsync(DateTimeOffset since)
    {
        // The round-trip "o" format keeps the time of day and the offset, and it is escaped
        // because it holds ':' and, for positive offsets, '+'.
        return await webapi.GetResultMessageAsync<IEnumerable<PackedTray>>($"{path}/since/{Uri.EscapeDataString(since.ToString("o"))}");
    }
}
