using System;
using System.Collections.Generic;

namespace NorraRel.Farm.Contracts;

/// <summary>One stored Row in a Block period — denormalised for display.</summary>
/// <param name="RowId">The persisted row id.</param>
/// <param name="RowNumber">Position within the period (display order).</param>
/// <param name="Name">Row name.</param>
/// <param name="EffectiveDate">Period start date.</param>
/// <param name="ExpiryDate">Period end date.</param>
/// <param name="CultivarName">Crop display name.</param>
/// <param name="Bay">The Bay section letter.</param>
/// <param name="LengthM">Plant-grid length in metres.</param>
/// <param name="PlantCount">Plant count.</param>
/// <param name="Cells">The Row's cells.</param>
public sealed record BlocksSetupRow(
    int RowId,
    int RowNumber,
    string? Name,
    DateOnly EffectiveDate,
    DateOnly? ExpiryDate,
    string? CultivarName,
    string? Bay,
    int LengthM,
    int? PlantCount,
    IReadOnlyList<BlocksSetupCell> Cells);
