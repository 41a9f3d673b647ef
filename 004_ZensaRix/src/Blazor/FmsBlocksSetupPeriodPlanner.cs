/*
 * Turns a request to plan the next period of selected Blocks into one PlanNextBlockPeriodsCommand
 * and sends it as a single batch over the host runtime's message stream. Two guards run before any
 * work: a connected farm must be open, and there must be at least one item. All dates become
 * midnight DateTime values, and optional expiry and planting dates stay null. A rejection from the
 * stream or any exception inside the send comes back as an unsuccessful result with zero counts
 * rather than propagating.
 */
using NorraRel.Farm.Contracts;
using Yummy.Agronomy;
using Yummy.Logging;
using Yummy.Types;

namespace ZensaRix.Blazor;

public sealed class FmsBlocksSetupPeriodPlanner : IBlocksSetupPeriodPlanner
{
    private readonly FmsBlazorHostState hostState;
    private readonly ILoggerFacade logger;

    public FmsBlocksSetupPeriodPlanner(FmsBlazorHostState hostState, ILoggerFacade logger)
    {
        this.hostState = hostState;
        this.logger = logger;
    }

    /// <summary>
    /// Both conditions are needed because ApplyAsync dereferences MessageStream with the
    /// null-forgiving operator once this check has passed.
    /// </summary>
    public bool CanPlan => hostState.HasFarm && hostState.Runtime.MessageStream is not null;

    public async Task<BlocksSetupPlanResult> ApplyAsync(BlocksSetupPlanRequest request, CancellationToken cancellationToken = default)
    {
        if (!CanPlan)
            return new BlocksSetupPlanResult(false, "Open a connected Farm organisation before planning Block periods.", 0, 0);

        if (request.Items is null || request.Items.Count == 0)
            return new BlocksSetupPlanResult(false, "Choose at least one ready Block.", 0, 0);

        // This is the only cancellation check, and it sits outside the try, so the resulting
        // OperationCanceledException reaches the caller. The token is not passed to SendAsync.
        cancellationToken.ThrowIfCancellationRequested();

        try
        {
            // A fresh Guid per call gives two sends of the same request two distinct command ids.
            // DateOnly.ToDateTime with TimeOnly.MinValue yields midnight of that day with
            // Unspecified kind.
            var command = new PlanNextBlockPeriodsCommand(
                Guid.NewGuid(),
                request.SourceEffectiveDate.ToDateTime(TimeOnly.MinValue),
                request.SourceExpiryDate?.ToDateTime(TimeOnly.MinValue),
                request.TargetEffectiveDate.ToDateTime(TimeOnly.MinValue),
                request.TargetExpiryDate?.ToDateTime(TimeOnly.MinValue),
                request.Items.Select(item => new PlanNextBlockPeriodItem(
                    item.SourceBlockId,
                    item.FieldNumber,
                    new PlannedBlockPeriodValues(
                        item.Values.Name,
                        item.Values.LocationId,
                        item.Values.CultivarId,
                        item.Values.PlantCount,
                        item.Values.PlantedAt?.ToDateTime(TimeOnly.MinValue),
                        item.Values.GrowerId,
                        item.Values.AreaHa is null ? null : Convert.ToSingle(item.Values.AreaHa.Value)))).ToArray());

            // The stream reports rejection through the result's Success flag instead of throwing.
            ResultMessage result = await hostState.Runtime.MessageStream!.SendAsync(command).ConfigureAwait(false);
            if (!result.Success)
                return new BlocksSetupPlanResult(false, result.Message ?? "The Block period batch was rejected.", 0, 0);

            // The created count is the number of items submitted, not a figure returned by the
            // stream.
            return new BlocksSetupPlanResult(true, "Created the planned Block period batch.", request.Items.Count, 0);
        }
        catch (Exception ex)
        {
            // Any failure while building or sending the command is logged, and its message is
            // surfaced to the caller as the result text.
            logger.Error(ex);
            return new BlocksSetupPlanResult(false, ex.Message, 0, 0);
        }
    }
}
