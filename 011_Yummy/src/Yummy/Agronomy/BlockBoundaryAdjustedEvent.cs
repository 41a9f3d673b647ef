using Yummy.Types;

namespace Yummy.Agronomy;

/// <summary>
/// Event emitted when block boundary (period end/start dates) is adjusted
/// Contains the before/after boundary values
/// </summary>
public sealed record BlockBoundaryAdjustedEvent(
    Guid Id,
    int PreviousBlockId,
    int TargetBlockId,
    int FieldNumber,
    DateTime PreviousBoundary,
    DateTime NewBoundary,
    int PickRecordCount,
    int EventStream = 105
) : IYummyEvent
{
    /// <summary>
    /// Passes Id so the envelope uses the same id as the command that produced it.
    /// </summary>
    public IEnvelope Envelop(string orgCode, string username, string stationName)
        => Envelope<BlockBoundaryAdjustedEvent>.Create(
            this, orgCode, username, stationName, Id);
}
