using System;
using System.Collections.Generic;


namespace NorraRel.Farm.Contracts
{
    /// <summary>
    /// All period groups of one location (<c>fn_period_groups(locid)</c>), fetched up front
    /// so the mover's foldout is instant.
    /// </summary>
    public sealed record BlocksSetupIndexSnapshot(
        DateTimeOffset LoadedAt,
        IReadOnlyList<BlocksSetupLocation> Locations,
        IReadOnlyList<BlocksSetupPeriodGroup> Groups,
        int? SuggestedLocationId = null,
        string? Message = null,
        IReadOnlyList<BlocksSetupCultivar>? Cultivars = null,
        IReadOnlyList<BlocksSetupGrower>? Growers = null)
    {
        /// <summary>True when at least one period group exists.</summary>
        public bool HasData => Groups.Count > 0;

        /// <summary>
        /// Builds a snapshot with no locations and no groups, so HasData is false and the message
        /// carries the reason to show instead. LoadedAt uses the local clock's current time, not
        /// UTC. SuggestedLocationId, Cultivars and Growers are left null rather than empty, so
        /// callers reading the lookup lists must handle null on this path, while Locations and
        /// Groups are always non-null empty arrays.
        /// </summary>
        public static BlocksSetupIndexSnapshot Empty(string? message = null) => new(
            DateTimeOffset.Now, Array.Empty<BlocksSetupLocation>(), Array.Empty<BlocksSetupPeriodGroup>(), Message: message);
    }

    /// <summary>
    /// One period group expanded (<c>fn_blocks(periodid)</c>): the group's blocks with their
    /// provenance, the derived split map, and the data-model issues found in the plan.
    /// </summary>
    public sealed record BlocksSetupGroupSnapshot(
        BlocksSetupPeriodGroup Group,
        IReadOnlyList<BlocksSetupBlock> Blocks,
        IReadOnlyList<BlocksSetupIssue> Issues);

    /// <summary>
    /// Planned values for one new child block, entered in the mover's target panel and
    /// submitted with the move. Nullable fields are optional: null/zero means "inherit from
    /// the source block" — the same rule <c>BatchHandler.AddBlock</c> applies.
    /// </summary>
    public sealed record BlocksSetupPlannedValues(
        string Name,
        int LocationId,
        Guid CultivarId,
        int? PlantCount,
        DateOnly? PlantedAt,
        Guid? GrowerId,
        decimal? AreaHa);

    /// <summary>
    /// One assigned source block of a split plan: the source, the stable 1-based child field
    /// number within it, and the child's planned values. The Blocks section submits these;
    /// the farm element does the validation and the creation.
    /// </summary>
    public sealed record BlocksSetupPlanItem(
        int SourceBlockId,
        int FieldNumber,
        BlocksSetupPlannedValues Values);
}
