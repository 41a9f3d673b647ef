/*
 * Serves a read-only blocks setup page from fixed in-memory data rather than storage. Every public
 * query rebuilds the same block list through BuildBlocks, which merges the Kings Road and West
 * Road builders and sorts the result, so nothing is cached between calls. Index and group queries
 * pass that list to BlocksSetupPeriodGrouping.Calculate to form period groups. The group query
 * then narrows blocks to one group, optionally compacts each to its matching period, and attaches
 * date-coverage issues found by FindIssues. The history query returns one uncompacted block with
 * all its periods.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Talredex.Central;
using NorraRel.Farm.Contracts;

namespace NorraRel.Farm.Services;

public sealed class PrototypeBlocksSetupPageQuery : IBlocksSetupPageQuery
{
    /// <summary>
    /// Location records used by every block built below; blocks copy LocationId and Name from
    /// these, so ids 1 and 2 are what period groups and issues refer to.
    /// </summary>
    private static readonly BlocksSetupLocation KingsRoad = new(1, "Kings Road", 1);
    private static readonly BlocksSetupLocation WestRoad = new(2, "West Road", 7);

    /// <summary>
    /// Cancellation is checked once, before any work; the result is then computed synchronously and
    /// wrapped in a completed task. Only the scope text depends on organisation.
    /// </summary>
    public Task<BlocksSetupIndexSnapshot?> GetIndexAsync(
        OrgSumm organisation,
        DateOnly asAtDate,
        CancellationToken cancellationToken = default)
    {
        cancellationToken.ThrowIfCancellationRequested();

        var blocks = BuildBlocks();
        var locations = new[] { KingsRoad, WestRoad };
        var scope = organisation is null
            ? "Standalone prototype data based on effective-date patterns observed at Greenvale. Choose an organisation only when reviewing the wider workspace."
            : "Prototype data based on the effective-date patterns observed at Greenvale. This page is read-only.";

        // The snapshot carries WestRoad's id alongside the locations list and is stamped with the
        // local clock at the time of the call.
        return Task.FromResult<BlocksSetupIndexSnapshot?>(
            new BlocksSetupIndexSnapshot(
                DateTimeOffset.Now,
                locations,
                BlocksSetupPeriodGrouping.Calculate(blocks),
                WestRoad.LocationId,
                scope));
    }

    /// <summary>
    /// Finds the group by recomputing every group from scratch and comparing groupKey with ordinal
    /// string equality, so a key from an index call matches only if Calculate derives it again from
    /// the same data.
    /// </summary>
    public Task<BlocksSetupGroupSnapshot?> GetGroupAsync(
        OrgSumm organisation,
        string groupKey,
        DateOnly asAtDate,
        bool includeHistory = false,
        CancellationToken cancellationToken = default)
    {
        cancellationToken.ThrowIfCancellationRequested();

        var blocks = BuildBlocks();
        var group = BlocksSetupPeriodGrouping.Calculate(blocks)
            .FirstOrDefault(item => item.Key == groupKey);
        if (group is null)
        {
            // An unmatched groupKey yields a null snapshot rather than an exception.
            return Task.FromResult<BlocksSetupGroupSnapshot?>(null);
        }

        // Without includeHistory each member is reduced by Compact to the one period that defines
        // the group; with it, members keep every period. Compact throws unless exactly one period
        // matches, so Contains and Compact must agree on what matches.
        var members = blocks
            .Where(block => BlocksSetupPeriodGrouping.Contains(group, block))
            .Select(block => includeHistory ? block : Compact(block, group))
            .ToArray();
        // Issues are found across all blocks, then kept by field number alone; this works because
        // Kings numbers (1 to 21) and West numbers (101 upward) never coincide.
        var issues = FindIssues(blocks, asAtDate)
            .Where(issue => group.FieldNumbers.Contains(issue.FieldNumber))
            .ToArray();

        return Task.FromResult<BlocksSetupGroupSnapshot?>(
            new BlocksSetupGroupSnapshot(group, members, issues));
    }

    /// <summary>
    /// Returns the full block, every period included, for the first match on fieldNumber, or null
    /// when none exists; organisation and asAtDate do not affect the result.
    /// </summary>
    public Task<BlocksSetupBlock?> GetHistoryAsync(
        OrgSumm organisation,
        int fieldNumber,
        DateOnly asAtDate,
        CancellationToken cancellationToken = default)
    {
        cancellationToken.ThrowIfCancellationRequested();

        return Task.FromResult(
            BuildBlocks().FirstOrDefault(block => block.FieldNumber == fieldNumber));
    }

    /// <summary>
    /// Every query rebuilds its data and nothing is cached, so there is nothing to clear.
    /// </summary>
    public void Invalidate() { }

    /// <summary>
    /// Default string ordering puts Kings Road blocks before West Road ones and sorts names by
    /// their leading digits as text, so "17 Trial" comes before "18 Trial".
    /// </summary>
    private static BlocksSetupBlock[] BuildBlocks() =>
        BuildKingsBlocks()
            .Concat(BuildWestBlocks())
            .OrderBy(block => block.LocationName)
            .ThenBy(block => block.Name)
            .ToArray();

    /// <summary>
    /// Produces a summary copy of block holding only the period that matches group's effective
    /// date, expiry date and location.
    /// </summary>
    private static BlocksSetupBlock Compact(
        BlocksSetupBlock block,
        BlocksSetupPeriodGroup group)
    {
        // A period LocationId of 0 means the period inherits the block's location, so the block's
        // id is compared in that case; Single throws when no period or more than one matches.
        var period = block.Periods.Single(
            item => item.EffectiveDate == group.EffectiveDate
                && item.ExpiryDate == group.ExpiryDate
                && (item.LocationId == 0 ? block.LocationId : item.LocationId) == group.LocationId);
        // Null Rows count as none, giving a RowCount and CellCount of 0.
        var rows = period.Rows ?? Array.Empty<BlocksSetupRow>();

        // The period's name and location override the block's when set. Counts are taken before
        // the rows are emptied, so the copy reports sizes without carrying row data.
        return block with
        {
            Name = period.Name ?? block.Name,
            LocationId = period.LocationId == 0 ? block.LocationId : period.LocationId,
            LocationName = period.LocationName ?? block.LocationName,
            RowCount = rows.Count,
            CellCount = rows.Sum(row => row.Cells.Count),
            Periods = [period with { Rows = Array.Empty<BlocksSetupRow>() }]
        };
    }

    /// <summary>
    /// Kings Road blocks come from three parallel arrays read by the same index, so all three must
    /// stay the same length (20) and in step.
    /// </summary>
    private static IEnumerable<BlocksSetupBlock> BuildKingsBlocks()
    {
        string[] names =
        [
            "01 Kings", "02 Kings", "03 Kings", "04 Kings", "05 Kings",
            "06 Kings", "07 Kings", "08 Kings", "09 Kings", "10 Kings",
            "11 Woods", "12 Woods", "13 Woods", "14 Woods", "15 Woods",
            "16 Woods", "18 Trial", "19 Trial", "17 Trial", "21 Trial"
        ];
        string[] cultivars =
        [
            "Red Rhapsody", "Red Rhapsody", "Red Rhapsody", "Red Rhapsody",
            "Red Rhapsody", "Red Rhapsody", "Organic", "Red Rhapsody",
            "Organic", "Organic", "Red Rhapsody", "Red Rhapsody",
            "Red Rhapsody", "Red Rhapsody", "Red Rhapsody", "Red Rhapsody",
            "Felicity", "Beauty", "Stella", "APPG004"
        ];
        // Lookups and issue filtering identify a block by this number, not by its name.
        int[] fieldNumbers = [1, 2, 3, 4, 5, 6, 7, 8, 9, 10, 11, 12, 13, 14, 15, 16, 18, 19, 20, 21];

        for (var index = 0; index < names.Length; index++)
        {
            var fieldNumber = fieldNumbers[index];
            var cultivar = cultivars[index];
            // Each block gets three back-to-back yearly periods, newest first, with ids offset by
            // 3000, 2000 and 1000 from the field number: field 5 gets 3005 (2027), 2005 (2026) and
            // 1005 (2025). Each expiry equals the next effective date, so FindIssues reports no
            // gap or overlap here. Indexes 4 and 7 ("05 Kings", "08 Kings") carry Beauty in the
            // 2025 period only.
            yield return new BlocksSetupBlock(
                fieldNumber,
                names[index],
                KingsRoad.LocationId,
                KingsRoad.Name,
                0,
                0,
                [
                    new BlocksSetupPeriod(
                        3000 + fieldNumber,
                        new DateOnly(2027, 1, 1),
                        new DateOnly(2028, 1, 1),
                        cultivar,
                        18500,
                        null,
                        null,
                        null,
                        "Planned from the current period"),
                    new BlocksSetupPeriod(
                        2000 + fieldNumber,
                        new DateOnly(2026, 1, 1),
                        new DateOnly(2027, 1, 1),
                        cultivar,
                        18500,
                        new DateOnly(2025, 5, 12),
                        "Greenvale Growers",
                        1.8M,
                        "Current period"),
                    new BlocksSetupPeriod(
                        1000 + fieldNumber,
                        new DateOnly(2025, 1, 1),
                        new DateOnly(2026, 1, 1),
                        index is 4 or 7 ? "Beauty" : cultivar,
                        18000,
                        null,
                        null,
                        null,
                        "Prior history")
                ]);
        }
    }

    /// <summary>
    /// Each West Road entry lists its previous and current cultivar; an empty previous cultivar
    /// marks a block with no earlier period.
    /// </summary>
    private static IEnumerable<BlocksSetupBlock> BuildWestBlocks()
    {
        (int FieldNumber, string Name, string PreviousCultivar, string CurrentCultivar)[] westBlocks =
        [
            (101, "01 West Rd", "Cabrillo", "Cabrillo"),
            (102, "02 West Rd", "Albion", "Albion"),
            (2112, "03 West Rd", "Cabrillo", "Cabrillo"),
            (104, "04 West Rd", "Cabrillo", "Cabrillo"),
            (2104, "05 West Rd", "Cabrillo", "Cabrillo"),
            (2105, "06 West Rd", "Tahli", "Cabrillo"),
            (107, "07 West Rd", "Cabrillo", "Cabrillo"),
            (108, "08 West Rd", "Cabrillo", "Cabrillo"),
            (109, "09 West Rd", "Cabrillo", "Cabrillo"),
            (110, "10 West Rd", "Cabrillo", "Cabrillo"),
            (111, "11 New England", "Cabrillo", "Cabrillo"),
            (112, "12 New England", "Cabrillo", "Cabrillo"),
            (113, "13 New England", "Cabrillo", "Cabrillo"),
            (114, "14 New England", "Cabrillo", "Cabrillo"),
            (2113, "15 New England", "Cabrillo", "Cabrillo"),
            (2106, "30 Marco", "Cabrillo", "Cabrillo"),
            (2107, "31 Marco", "Cabrillo", "Cabrillo"),
            (2108, "32 Marco", "Tahli", "Cabrillo"),
            (2109, "33 Marco", "Tahli", "Cabrillo"),
            (2110, "34 Marco", "Tahli", "Cabrillo"),
            (2111, "35 Marco", "Tahli", "Cabrillo"),
            (2114, "36 Marco", "", "Cabrillo"),
            (2115, "37 Marco", "", "Cabrillo"),
            (2116, "38 Marco", "", "Cabrillo"),
            (2117, "39 Marco", "", "Cabrillo")
        ];

        foreach (var west in westBlocks)
        {
            // The current period runs 1 Jul 2025 to 1 Jul 2026 with id 5000 plus the field number,
            // e.g. 5101 for field 101. Its note comes from the tuple: an empty previous cultivar
            // gives "New Block", equal cultivars give the copied note, otherwise the old cultivar
            // is named, as "Cultivar changed from Tahli" for "06 West Rd".
            var periods = new List<BlocksSetupPeriod>
            {
                new(
                    5000 + west.FieldNumber,
                    new DateOnly(2025, 7, 1),
                    new DateOnly(2026, 7, 1),
                    west.CurrentCultivar,
                    22000,
                    new DateOnly(2025, 4, 18),
                    "Greenvale Growers",
                    2.2M,
                    string.IsNullOrEmpty(west.PreviousCultivar)
                        ? "New Block"
                        : west.PreviousCultivar == west.CurrentCultivar
                            ? "Copied from the previous period"
                            : $"Cultivar changed from {west.PreviousCultivar}")
            };

            // The legacy period (id 4000 plus field number) ends 30 Jun 2025 while the current one
            // starts 1 Jul 2025, so FindIssues reports a Gap between those dates for each block
            // that has one.
            if (!string.IsNullOrEmpty(west.PreviousCultivar))
            {
                periods.Add(new BlocksSetupPeriod(
                    4000 + west.FieldNumber,
                    new DateOnly(2025, 1, 1),
                    new DateOnly(2025, 6, 30),
                    west.PreviousCultivar,
                    21000,
                    null,
                    null,
                    null,
                    "Legacy six-month period"));
            }

            yield return new BlocksSetupBlock(
                west.FieldNumber,
                west.Name,
                WestRoad.LocationId,
                WestRoad.Name,
                0,
                0,
                periods);
        }
    }

    /// <summary>
    /// Checks each block's periods for coverage on asAtDate and for breaks between consecutive
    /// periods, adding one issue per problem found.
    /// </summary>
    private static IReadOnlyList<BlocksSetupIssue> FindIssues(
        IReadOnlyList<BlocksSetupBlock> blocks,
        DateOnly asAtDate)
    {
        var issues = new List<BlocksSetupIssue>();
        foreach (var block in blocks)
        {
            // Sorting by effective date lets each period be compared with its neighbour only; the
            // builders' newest-first order is not relied on.
            var periods = block.Periods.OrderBy(period => period.EffectiveDate).ToArray();
            // A period is active when it started on or before asAtDate and either has no expiry or
            // expires after it, so the expiry day itself is excluded. For a West block on 30 Jun
            // 2025, the legacy period expires that day and the current one starts the next, giving
            // NoActivePeriod.
            if (!periods.Any(period => period.EffectiveDate <= asAtDate
                && (period.ExpiryDate is null || period.ExpiryDate > asAtDate)))
            {
                issues.Add(new BlocksSetupIssue(
                    BlocksSetupIssueKind.NoActivePeriod,
                    block.LocationId,
                    block.FieldNumber,
                    $"{block.Name} has no active period on {asAtDate:d MMM yyyy}."));
            }

            // Only adjacent pairs are compared: an open earlier period counts as overlapping, an
            // expiry before the next start is a gap, an expiry after it is an overlap, and an
            // expiry equal to the next start is contiguous and adds nothing.
            for (var index = 1; index < periods.Length; index++)
            {
                var previous = periods[index - 1];
                var current = periods[index];
                if (previous.ExpiryDate is null)
                {
                    issues.Add(new BlocksSetupIssue(
                        BlocksSetupIssueKind.OverlappingPeriods,
                        block.LocationId,
                        block.FieldNumber,
                        $"{block.Name} has an open period before {current.EffectiveDate:d MMM yyyy}."));
                }
                else if (previous.ExpiryDate.Value < current.EffectiveDate)
                {
                    // The gap is reported as the interval from the earlier expiry to the later
                    // start.
                    issues.Add(new BlocksSetupIssue(
                        BlocksSetupIssueKind.Gap,
                        block.LocationId,
                        block.FieldNumber,
                        $"{block.Name} has an uncovered interval.",
                        previous.ExpiryDate,
                        current.EffectiveDate));
                }
                else if (previous.ExpiryDate.Value > current.EffectiveDate)
                {
                    // The overlap interval runs from the later start to the earlier expiry, the
                    // reverse of a gap's order.
                    issues.Add(new BlocksSetupIssue(
                        BlocksSetupIssueKind.Overlap,
                        block.LocationId,
                        block.FieldNumber,
                        $"{block.Name} has overlapping periods.",
                        current.EffectiveDate,
                        previous.ExpiryDate));
                }
            }
        }

        return issues;
    }
}
