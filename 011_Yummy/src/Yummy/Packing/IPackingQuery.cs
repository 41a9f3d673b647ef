/*
 * Declares one lookup that maps a pallet GUID to its integer auto number.
 */
namespace Yummy.Packing;

public interface IPackingQuery
{
    Task<int> GetPalletAutoIntegerAsync(Guid palletGuid);
}
