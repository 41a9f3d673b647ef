
namespace NorraRel.Farm.Contracts;

public interface IBlocksSetupPeriodPlanner
{
    bool CanPlan { get; }

    Task<BlocksSetupPlanResult> ApplyAsync(BlocksSetupPlanRequest request, CancellationToken cancellationToken = default);
}
