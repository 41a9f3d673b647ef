/*
 * Immutable records carry one loaded blocks-setup result: locations, blocks, issues, and optional
 * cultivars and growers, alongside period-group and issue entries. Empty yields a snapshot with no
 * rows and an optional message.
 */
using System;
using System.Collections.Generic;

namespace NorraRel.Farm.Contracts;

public sealed record BlocksSetupPeriodGroup(
    string Key,
    int LocationId,
    string LocationName,
    DateOnly EffectiveDate,
    DateOnly? ExpiryDate,
    int BlockCount,
    string SuggestedName,
    string CultivarSummary,
    IReadOnlySet<int> FieldNumbers);

public sealed record BlocksSetupIssue(
    BlocksSetupIssueKind Kind,
    int LocationId,
    int FieldNumber,
    string Message,
    DateOnly? From = null,
    DateOnly? To = null);

public sealed record BlocksSetupSnapshot(
    DateTimeOffset LoadedAt,
    IReadOnlyList<BlocksSetupLocation> Locations,
    IReadOnlyList<BlocksSetupBlock> Blocks,
    IReadOnlyList<BlocksSetupIssue> Issues,
    int? SuggestedLocationId = null,
    string? Message = null,
    IReadOnlyList<BlocksSetupCultivar>? Cultivars = null,
    IReadOnlyList<BlocksSetupGrower>? Growers = null)
{
    /// <summary>
    /// Only Blocks is checked, so a snapshot with locations or issues but no blocks reports false.
    /// </summary>
    public bool HasData => Blocks.Count > 0;

    /// <summary>
    /// Cultivars and Growers remain null rather than empty lists, and LoadedAt takes the current
    /// local time with its offset.
    /// </summary>
    public static BlocksSetupSnapshot Empty(string? message = null) => new(
        DateTimeOffset.Now,
        Array.Empty<BlocksSetupLocation>(),
        Array.Empty<BlocksSetupBlock>(),
        Array.Empty<BlocksSetupIssue>(),
        Message: message);
}
