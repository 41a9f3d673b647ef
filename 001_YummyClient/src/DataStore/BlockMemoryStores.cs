using Yummy.Agronomy;

namespace Yummy.Client.DataStore;

/// <summary>
/// Blocks in memory by BlockId; versions of a block share its field number.
/// </summary>
public class BlockMemoryStore(TimeSpan keepWindow)
    : EffectiveDatedMemoryStore<Block, int>(a => a.BlockId, a => a.EffectiveDate, a => a.FieldNumber, a => a.ExpiryDate, keepWindow)
{
}

/// <summary>
/// Block rows in memory by RowId; versions of a row share its block and row number.
/// </summary>
public class BlockRowMemoryStore(TimeSpan keepWindow)
    : EffectiveDatedMemoryStore<BlockRow, int>(a => a.RowId, a => a.EffectiveDate, a => (a.BlockId, a.RowNumber), a => a.ExpiryDate, keepWindow)
{
}

/// <summary>
/// Block cells in memory by CellId; versions of a cell share its cell number.
/// </summary>
public class BlockCellMemoryStore(TimeSpan keepWindow)
    : EffectiveDatedMemoryStore<BlockCell, int>(a => a.CellId, a => a.EffectiveDate, a => a.CellNumber, a => a.ExpiryDate, keepWindow)
{
}
