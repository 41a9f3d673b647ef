/*
 * Declares pallet reads by season, by number string or by GUID, plus the grower auto number,
 * pallet types and tray presets. It also covers numbers claimed but unused per organisation code,
 * username and station, and the central number range reserved per organisation code.
 */
using Yummy.Central;
using Yummy.Types;

namespace Yummy.Packing;

public interface IPalletQuery
{
    Task<IEnumerable<Pallet>> GetSeasonAsync(YummySeason season);
    
    Task<IEnumerable<Pallet>> SearchAsync(string numberString);
    
    Task<Pallet> GetAsync(Guid palletGuid);
    
    Task<int?> GetGrowerAutoIntegerAsync(Guid palletGuid);
    
    Task<ResultMessage<IEnumerable<PalletType>>> GetPalletTypesAsync();
    
    Task<IEnumerable<PalletTrayPreset>> GetTrayPresetsAsync();

    Task<IEnumerable<int>> GetClaimedUnusedAsync(string orgCode, string username, string stationName);
    
    Task<ReservedCentralNumberRange> GetCurrentReservedRangeAsync(string orgCode);
    
    Task<bool> IsCurrentRangeMaxingOutAsync(string orgCode);
}
