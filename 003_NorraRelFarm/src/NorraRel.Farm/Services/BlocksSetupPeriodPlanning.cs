/*
 * Previews copying a period group onto a target date range and classifies each member block as
 * ready, already done, conflicting, needing structure planning or missing reference data. Preview
 * takes the snapshot's blocks that BlocksSetupPeriodGrouping.Contains places in the group, orders
 * them by name and runs PreviewBlock on each. SuggestNextRange offers the same range a year later
 * as a default target, and RangesOverlap is the half-open range test used for conflicts.
 */
using NorraRel.Farm.Contracts;

namespace NorraRel.Farm.Services;

public enum BlocksSetupPlanCandidateState
{
    Ready,
    AlreadyExists,
    Conflict,
    Structured,
    MissingReferenceData
}

public sealed record BlocksSetupPlanCandidate(
    BlocksSetupBlock Block,
    BlocksSetupPeriod Source,
    BlocksSetupPlanCandidateState State,
    string Message)
{
    /// <summary>
    /// Only Ready candidates can be selected; every other state carries a Message explaining why.
    /// </summary>
    public bool CanSelect => State == BlocksSetupPlanCandidateState.Ready;
}

public static class BlocksSetupPeriodPlanning
{
    public static IReadOnlyList<BlocksSetupPlanCandidate> Preview(
        BlocksSetupSnapshot snapshot,
        BlocksSetupPeriodGroup sourceGroup,
        DateOnly targetEffectiveDate,
        DateOnly? targetExpiryDate)
    {
        ArgumentNullException.ThrowIfNull(snapshot);
        ArgumentNullException.ThrowIfNull(sourceGroup);

        return snapshot.Blocks
            .Where(block => BlocksSetupPeriodGrouping.Contains(sourceGroup, block))
            .OrderBy(block => block.Name, StringComparer.OrdinalIgnoreCase)
            .Select(block => PreviewBlock(
                block,
                sourceGroup,
                targetEffectiveDate,
                targetExpiryDate))
            .ToArray();
    }

    /// <summary>
    /// Shifts both ends by one year: 1 Mar 2024 to 1 Mar 2025 becomes 1 Mar 2025 to 1 Mar 2026, and
    /// an open end stays open.
    /// </summary>
    public static (DateOnly EffectiveDate, DateOnly? ExpiryDate) SuggestNextRange(
        BlocksSetupPeriodGroup sourceGroup)
        => (
            sourceGroup.EffectiveDate.AddYears(1),
            sourceGroup.ExpiryDate?.AddYears(1));

    public static bool RangesOverlap(
        DateOnly leftStart,
        DateOnly? leftEnd,
        DateOnly rightStart,
        DateOnly? rightEnd)
    {
        // Ranges are half-open and a null end means open-ended, so ranges that only touch do not
        // overlap: left 1 Jan to 1 Jul and right starting 1 Jul make leftStarts false.
        var rightStarts = rightEnd is null || leftStart < rightEnd.Value;
        var leftStarts = leftEnd is null || rightStart < leftEnd.Value;

        return rightStarts && leftStarts;
    }

    private static BlocksSetupPlanCandidate PreviewBlock(
        BlocksSetupBlock block,
        BlocksSetupPeriodGroup sourceGroup,
        DateOnly targetEffectiveDate,
        DateOnly? targetExpiryDate)
    {
        // Single throws unless exactly one of the block's periods has the group's effective and
        // expiry dates.
        var source = block.Periods.Single(period =>
            period.EffectiveDate == sourceGroup.EffectiveDate
            && period.ExpiryDate == sourceGroup.ExpiryDate);

        // The checks run in a fixed order and the first match wins, so a block with rows or cells
        // is reported Structured even if its target would also conflict.
        if (block.RowCount > 0 || block.CellCount > 0 || source.Rows?.Count > 0)
        {
            return new(
                block,
                source,
                BlocksSetupPlanCandidateState.Structured,
                "Rows or Cells require a separate structure planning workflow.");
        }

        // A period without a LocationId is only usable when the block has a positive one to fall
        // back on.
        if (source.CultivarId == Guid.Empty
            || source.LocationId == 0 && block.LocationId <= 0)
        {
            return new(
                block,
                source,
                BlocksSetupPlanCandidateState.MissingReferenceData,
                "Reload the Block and its Location/Cultivar reference data before planning it.");
        }

        var existing = block.Periods.FirstOrDefault(period =>
            period.EffectiveDate == targetEffectiveDate);

        if (existing is not null)
        {
            // Identity compares expiry, name with null treated as empty, resolved location,
            // cultivar, plant count, planting date, grower and area; any difference turns the
            // shared start date into a conflict.
            var sameIdentity =
                existing.ExpiryDate == targetExpiryDate
                && string.Equals(
                    existing.Name ?? string.Empty,
                    source.Name ?? string.Empty,
                    StringComparison.Ordinal)
                && (existing.LocationId == 0 ? block.LocationId : existing.LocationId)
                    == (source.LocationId == 0 ? block.LocationId : source.LocationId)
                && existing.CultivarId == source.CultivarId
                && existing.PlantCount == source.PlantCount
                && existing.PlantedAt == source.PlantedAt
                && existing.GrowerId == source.GrowerId
                && existing.AreaHa == source.AreaHa;

            return sameIdentity
                ? new(
                    block,
                    source,
                    BlocksSetupPlanCandidateState.AlreadyExists,
                    "An identical target period already exists.")
                : new(
                    block,
                    source,
                    BlocksSetupPlanCandidateState.Conflict,
                    "A different period already starts on the target date.");
        }

        // A period is left out of this test only when it has the source's BlockId and the source
        // has no expiry; every other period, including the source itself when it has an expiry, is
        // tested against the target range.
        var overlaps = block.Periods.Any(period =>
            (period.BlockId != source.BlockId || source.ExpiryDate is not null)
            && RangesOverlap(
                period.EffectiveDate,
                period.ExpiryDate,
                targetEffectiveDate,
                targetExpiryDate));

        return overlaps
            ? new(
                block,
                source,
                BlocksSetupPlanCandidateState.Conflict,
                "The target range overlaps an existing period.")
            : new(
                block,
                source,
                BlocksSetupPlanCandidateState.Ready,
                "Ready to copy.");
    }
}
