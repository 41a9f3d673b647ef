using NorraRel.Farm.Contracts;

namespace NorraRel.Farm.Services;

/// <summary>
/// Managed WorkerCommands are a connection-host boundary. The Blazor Server UI
/// delegates these commands to the owning API host; the Farm host should not
/// directly host or execute NorraRel.Work commands.
/// </summary>
internal sealed class NotSupportedBlocksSetupPeriodPlanner : IBlocksSetupPeriodPlanner
{
    /// <summary>
    /// False tells the UI that planning is unavailable; ApplyAsync reports failure with zero counts
    /// and changes nothing.
    /// </summary>
    public bool CanPlan => false;

    public Task<BlocksSetupPlanResult> ApplyAsync(
        BlocksSetupPlanRequest request,
        CancellationToken cancellationToken = default)
    {
        return Task.FromResult(new BlocksSetupPlanResult(
            false,
            "This host does not provide Block-native planning commands.",
            0,
            0));
    }
}

internal sealed class NotSupportedBlocksSetupBoundaryAdjuster : IBlocksSetupBoundaryAdjuster
{
    public bool CanAdjust => false;

    /// <summary>
    /// Null means no preview is available; callers must not assume a preview exists before
    /// applying.
    /// </summary>
    public Task<BlocksSetupBoundaryPreview?> PreviewAsync(
        BlocksSetupBoundaryRequest request,
        CancellationToken cancellationToken = default)
    {
        return Task.FromResult<BlocksSetupBoundaryPreview?>(null);
    }

    /// <summary>
    /// Always fails with a zero count, so no boundary is changed.
    /// </summary>
    public Task<BlocksSetupBoundaryResult> ApplyAsync(
        BlocksSetupBoundaryRequest request,
        CancellationToken cancellationToken = default)
    {
        return Task.FromResult(new BlocksSetupBoundaryResult(
            false,
            "This host does not provide Block boundary adjustment commands.",
            0));
    }
}
