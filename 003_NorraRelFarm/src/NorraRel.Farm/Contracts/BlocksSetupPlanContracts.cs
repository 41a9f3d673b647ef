/*
 * Records that carry a request and result for a block setup plan between a source and a target
 * date range, and a request and preview for moving a date boundary between two blocks. The preview
 * holds counts of affected records and a list of blockers that decides whether it can be applied.
 */
using System;
using System.Collections.Generic;
namespace NorraRel.Farm.Contracts;

public sealed record BlocksSetupPlanRequest(
    DateOnly SourceEffectiveDate,
    DateOnly? SourceExpiryDate,
    DateOnly TargetEffectiveDate,
    DateOnly? TargetExpiryDate,
    IReadOnlyList<BlocksSetupPlanItem> Items);

/// <summary>
/// Both counts default to zero, so a failure result needs only Success and Message.
/// </summary>
public sealed record BlocksSetupPlanResult(
    bool Success,
    string Message,
    int CreatedCount = 0,
    int UnchangedCount = 0);

public sealed record BlocksSetupBoundaryRequest(
    int PreviousBlockId,
    int TargetBlockId,
    DateOnly CurrentBoundary,
    DateOnly ProposedBoundary);

public sealed record BlocksSetupBoundaryPreview(
    BlocksSetupBoundaryRequest Request,
    int FieldNumber,
    string PreviousBlockName,
    string TargetBlockName,
    DateOnly TransferFrom,
    DateOnly TransferTo,
    int SourceBlockId,
    int DestinationBlockId,
    int PickRecordCount,
    int StructuredPickRecordCount,
    int TeamPickCount,
    int PieceRecordCount,
    int InvalidPickRecordCount,
    IReadOnlyList<string> Blockers)
{
    /// <summary>
    /// The counts play no part here, so a preview with no blockers can be applied even when
    /// InvalidPickRecordCount is above zero.
    /// </summary>
    public bool CanApply => Blockers.Count == 0;
}
