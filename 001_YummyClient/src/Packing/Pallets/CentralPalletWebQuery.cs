using Yummy.Packing;
using Yummy.Types;

namespace Yummy.Client.Packing;

/// <summary>
/// The central pallet numbers ("centralpallet" endpoint): the organisation's reserved range, whether
/// it is running out, and the numbers a user and station claimed but have not used on a pallet.
/// </summary>
public class CentralPalletWebQuery(YummyWebApiClient api)
{
    private const string path = "centralpallet";
    private readonly YummyWebApiClient webapi = api;

    public Task<ResultMessage<IEnumerable<int>>> GetClaimedUnusedAsync(string orgCode, string username, string stationName)
        => webapi.GetExpectResultMessageAsync<IEnumerable<int>>($"{path}/claimed/{orgCode}/{Uri.EscapeDataString(username)}/{Uri.EscapeDataString(stationName)}");

    public Task<ResultMessage<ReservedCentralNumberRange>> GetCurrentReservedRangeAsync(string orgCode)
        => webapi.GetExpectResultMessageAsync<ReservedCentralNumberRange>($"{path}/range/{orgCode}");

    public Task<ResultMessage<bool>> IsCurrentRangeMaxingOutAsync(string orgCode)
        => webapi.GetExpectResultMessageAsync<bool>($"{path}/maxingout/{orgCode}");
}
