/*
 * Turns a Block boundary date change from the FARM setup contract into calls on the connected FMS
 * backend: PreviewAsync runs a web query to show what moving the boundary would affect, and
 * ApplyAsync sends an adjustment command over the message stream. Both are gated by CanAdjust,
 * which reads the shared host state on every access, so availability follows whichever farm and
 * runtime are current. Dates cross as DateOnly values turned into midnight DateTime values. A
 * failed preview throws, while a failed apply comes back as an unsuccessful result carrying a
 * message.
 */
using NorraRel.Farm.Contracts;

using System;
using System.Threading;
using System.Threading.Tasks;

using Yummy.Logging;

namespace ZensaRix.Blazor;

/// <summary>
/// Adapts the connected FMS boundary services to the platform FARM setup contract.
/// </summary>
public sealed class FmsBlocksSetupBoundaryAdjuster : IBlocksSetupBoundaryAdjuster
{
    private readonly FmsBlazorHostState m_HostState;
    private readonly ILoggerFacade m_Logger;

    public FmsBlocksSetupBoundaryAdjuster(FmsBlazorHostState hostState, ILoggerFacade logger)
    {
        m_HostState = hostState;
        m_Logger = logger;
    }

    /// <summary>
    /// The null-forgiving ApiClient and MessageStream uses below rely on this check having passed
    /// at the start of each call.
    /// </summary>
    public bool CanAdjust => m_HostState.HasFarm
        && m_HostState.Runtime.ApiClient != null
        && m_HostState.Runtime.MessageStream != null;

    public async Task<BlocksSetupBoundaryPreview?> PreviewAsync(
        BlocksSetupBoundaryRequest request,
        CancellationToken cancellationToken = default)
    {
        // When not connected, preview yields null rather than throwing, unlike ApplyAsync, which
        // returns a failure result.
        if (!CanAdjust)
            return null;

        cancellationToken.ThrowIfCancellationRequested();
        // The proposed date is sent as that day at 00:00, since ToDateTime is given
        // TimeOnly.MinValue.
        Yummy.Types.ResultMessage<Yummy.Agronomy.BlockBoundaryAdjustmentPreview> previewResult =
            await new Yummy.Client.Agronomy.BlockBoundaryAdjustmentWebQuery(
                    m_HostState.Runtime.ApiClient!,
                    m_Logger)
                .GetPreviewAsync(
                    request.PreviousBlockId,
                    request.TargetBlockId,
                    request.ProposedBoundary.ToDateTime(TimeOnly.MinValue))
                .ConfigureAwait(false);
        // An unsuccessful or empty result throws, using the server message when present and a
        // fixed text otherwise.
        if (!previewResult.Success || previewResult.Result == null)
            throw new InvalidOperationException(previewResult.Message ?? "The boundary preview could not be loaded.");

        Yummy.Agronomy.BlockBoundaryAdjustmentPreview preview = previewResult.Result;

        // A null Blockers list becomes an empty array, so callers never receive null.
        return new BlocksSetupBoundaryPreview(
            request,
            FieldNumber: preview.FieldNumber,
            PreviousBlockName: preview.PreviousBlockName,
            TargetBlockName: preview.TargetBlockName,
            TransferFrom: DateOnly.FromDateTime(preview.TransferFrom),
            TransferTo: DateOnly.FromDateTime(preview.TransferTo),
            SourceBlockId: preview.SourceBlockId,
            DestinationBlockId: preview.DestinationBlockId,
            PickRecordCount: preview.PickRecordCount,
            StructuredPickRecordCount: preview.StructuredPickRecordCount,
            TeamPickCount: preview.TeamPickCount,
            PieceRecordCount: preview.PieceRecordCount,
            InvalidPickRecordCount: preview.InvalidPickRecordCount,
            Blockers: preview.Blockers?.ToArray() ?? []);
    }

    public async Task<BlocksSetupBoundaryResult> ApplyAsync(
        BlocksSetupBoundaryRequest request,
        CancellationToken cancellationToken = default)
    {
        if (!CanAdjust)
            return new BlocksSetupBoundaryResult(false, "Open a connected Farm organisation before adjusting Block dates.", 0);

        // This check sits outside the try block, so cancellation propagates to the caller instead
        // of becoming a failure result.
        cancellationToken.ThrowIfCancellationRequested();

        try
        {
            // Each call builds a new Guid, so a repeated apply sends a distinct command.
            var command = new Yummy.Agronomy.AdjustBlockBoundaryCommand(
                Guid.NewGuid(),
                request.PreviousBlockId,
                request.TargetBlockId,
                request.CurrentBoundary.ToDateTime(TimeOnly.MinValue),
                request.ProposedBoundary.ToDateTime(TimeOnly.MinValue));
            Yummy.Types.ResultMessage result = await m_HostState.Runtime.MessageStream!
                .SendAsync(command)
                .ConfigureAwait(false);

            // Every result built in this method passes 0 as its third argument.
            return result.Success
                ? new BlocksSetupBoundaryResult(true, "Adjusted the Block boundary and reassigned the affected PickRecords.", 0)
                : new BlocksSetupBoundaryResult(false, result.Message ?? "The Block boundary adjustment was rejected.", 0);
        }
        catch (Exception ex)
        {
            // Any exception from building or sending the command is logged, and its message is
            // returned as a failed result instead of being rethrown.
            m_Logger.Error(ex);
            return new BlocksSetupBoundaryResult(false, ex.Message, 0);
        }
    }
}
