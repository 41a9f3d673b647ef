using Yummy.List;

namespace Yummy.Agronomy;

/// <summary>
/// A block as listed beside picking records: its display name and cultivar.
/// </summary>
public record BlockDisplayVM(int BlockId, int FieldNumber, string BlockName, string? CultivarName)
{
    /// <summary>
    /// The cultivar is looked up by the block's CultivarGuid; an unknown one leaves it null.
    /// </summary>
    public static BlockDisplayVM FromBlock(Block block, IEnumerable<Cultivar> cultivars) =>
        new(block.BlockId, block.FieldNumber, block.DisplayName,
            cultivars.FirstOrDefault(c => c.CultivarGuid == block.CultivarGuid)?.Description);
}
