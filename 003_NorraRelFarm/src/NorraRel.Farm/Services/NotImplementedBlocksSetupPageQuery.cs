/*
 * Answers every Blocks setup query with a completed task holding an empty snapshot or null. It
 * ignores the dates, keys and cancellation token, and Invalidate has nothing to clear.
 */
using Talredex.Central;
using Talredex.Work.Activity;
using Yummy.Agronomy;
using Yummy.Employees.Employment;
using Yummy.Employees.Groups;
using Yummy.Picking;
using Yummy.Types;
using NorraRel.Farm.Contracts;

namespace NorraRel.Farm.Services;

/// <summary>
/// Adapter for snapshot pages. It intentionally returns empty,
/// organisation-aware snapshots.
/// </summary>
public sealed class NotImplementedBlocksSetupPageQuery : IBlocksSetupPageQuery
{
    public Task<BlocksSetupIndexSnapshot> GetIndexAsync(
        OrgSumm organisation,
        DateOnly asAtDate,
        CancellationToken cancellationToken = default)
    {
        // The message depends only on whether an organisation was passed. Null gives the prompt to
        // choose one, any other value gives the not-implemented note, and asAtDate is unused.
        return Task.FromResult(BlocksSetupIndexSnapshot.Empty(
            organisation is null
                ? "Choose a Farm organisation to load Blocks."
                : "Block setup loading is not implemented for this host yet."));
    }

    public Task<BlocksSetupGroupSnapshot?> GetGroupAsync(
        OrgSumm organisation,
        string groupKey,
        DateOnly asAtDate,
        bool includeHistory = false,
        CancellationToken cancellationToken = default)
    {
        // Null signals that no group exists, for any key. The includeHistory flag is ignored.
        return Task.FromResult<BlocksSetupGroupSnapshot?>(null);
    }

    public Task<BlocksSetupBlock?> GetHistoryAsync(
        OrgSumm organisation,
        int fieldNumber,
        DateOnly asAtDate,
        CancellationToken cancellationToken = default)
    {
        return Task.FromResult<BlocksSetupBlock?>(null);
    }

    public void Invalidate()
    {
    }
}
