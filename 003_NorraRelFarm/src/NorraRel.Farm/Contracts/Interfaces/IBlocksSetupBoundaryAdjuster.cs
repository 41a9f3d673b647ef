
namespace NorraRel.Farm.Contracts;

public interface IBlocksSetupBoundaryAdjuster
{
    bool CanAdjust { get; }

    Task<BlocksSetupBoundaryPreview?> PreviewAsync(BlocksSetupBoundaryRequest request, CancellationToken cancellationToken = default);

    Task<BlocksSetupBoundaryResult> ApplyAsync(BlocksSetupBoundaryRequest request, CancellationToken cancellationToken = default);
}
