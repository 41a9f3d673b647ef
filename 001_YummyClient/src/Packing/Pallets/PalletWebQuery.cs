using Yummy.Packing;
using Yummy.Serialisation;
using Yummy.Sync;
using Yummy.Types;

namespace Yummy.Client.Packing;

/// <summary>
/// The server's pallets ("pallet" endpoint): those packed since a time or in a period (the pallet
/// sync query), a search by number, one pallet, its grower number, and the pallet type and tray
/// preset lists.
/// </summary>
public class PalletWebQuery(YummyWebApiClient api) : ITimeframeQuery<Pallet>
{
    private const string path = "pallet";
    private readonly YummyWebApiClient webapi = api;

    public Task<ResultMessage<IEnumerable<Pallet>>> PullSinceAsync(DateTimeOffset since)
        => webapi.GetExpectResultMessageAsync<IEnumerable<Pallet>>($"{path}/since/{since:yyyy-MM-ddTHH:mm:ss.fff}/{since.Offset.TotalHours}");

    public Task<ResultMessage<IEnumerable<Pallet>>> GetPeriodAsync(DateTime start, DateTime end)
        => webapi.GetExpectResultMessageAsync<IEnumerable<Pallet>>($"{path}/period/{start:yyyy-MM-dd}/{end:yyyy-MM-dd}");

    public Task<ResultMessage<IEnumerable<Pallet>>> SearchAsync(string numberString)
        => webapi.GetExpectResultMessageAsync<IEnumerable<Pallet>>($"{path}/search/{Uri.EscapeDataString(numberString)}");

    public Task<ResultMessage<Pallet>> GetAsync(Guid palletGuid)
        => webapi.GetExpectResultMessageAsync<Pallet>($"{path}/{palletGuid}");

    public Task<ResultMessage<int?>> GetGrowerAutoIntegerAsync(Guid palletGuid)
        => webapi.GetExpectResultMessageAsync<int?>($"{path}/growerid/{palletGuid}");

    public Task<ResultMessage<IEnumerable<PalletType>>> GetPalletTypesAsync()
        => webapi.GetExpectResultMessageAsync<IEnumerable<PalletType>>($"{path}/types");

    public Task<ResultMessage<IEnumerable<PalletTrayPreset>>> GetTrayPresetsAsync()
        => webapi.GetExpectResultMessageAsync<IEnumerable<PalletTrayPreset>>($"{path}/traypresets");
}
