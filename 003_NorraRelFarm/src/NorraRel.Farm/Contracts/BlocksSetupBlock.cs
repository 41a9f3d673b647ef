using System.Collections.Generic;

namespace NorraRel.Farm.Contracts;

/// <summary>A Block placed in a specific Location → field, anchored by FieldNumber.</summary>
/// <param name="FieldNumber">The field nr of the Block's Location.</param>
/// <param name="Name">The Block's own name (e.g. "Cordon kort"); optional.</param>
/// <param name="LocationId">The Location this Block is placed in.</param>
/// <param name="LocationName">That Location's name.</param>
/// <param name="RowCount">Number of distinct Rows.</param>
/// <param name="CellCount">Number of distinct Cells.</param>
/// <param name="Periods">The Block's periods.</param>
public sealed record BlocksSetupBlock(
    int FieldNumber,
    string? Name,
    int LocationId,
    string LocationName,
    int RowCount,
    int CellCount,
    IReadOnlyList<BlocksSetupPeriod> Periods);
