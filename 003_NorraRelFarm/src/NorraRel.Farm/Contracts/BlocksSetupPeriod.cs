using System;
using System.Collections.Generic;

namespace NorraRel.Farm.Contracts;

/// <summary>One Block Period — denormalised for display.</summary>
public sealed record BlocksSetupPeriod(
    int BlockId,
    DateOnly EffectiveDate,
    DateOnly? ExpiryDate,
    string? CultivarName,
    int? PlantCount = null,
    DateOnly? PlantedAt = null,
    string? GrowerName = null,
    decimal? AreaHa = null,
    string? ChangeSummary = null,
    IReadOnlyList<BlocksSetupRow>? Rows = null,
    Guid CultivarId = default,
    Guid? GrowerId = null,
    int LocationId = 0,
    string? LocationName = null,
    string? Name = null);
