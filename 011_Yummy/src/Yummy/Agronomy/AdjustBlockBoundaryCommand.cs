using Talredex.Security;
using Yummy.Types;

namespace Yummy.Agronomy;

/// <summary>
/// Command to adjust the period boundary between two blocks
/// The period end date of the previous block becomes the period start date of the target block
/// </summary>
[CommandPermission("setup.farm")]
public sealed record AdjustBlockBoundaryCommand(
    Guid Id,
    int PreviousBlockId,
    int TargetBlockId,
    DateTime ExpectedBoundary,
    DateTime ProposedBoundary
) : IYummyCommand
{
    /// <summary>
    /// The envelope takes Id as an extra argument, as the event below does.
    /// </summary>
    public IEnvelope Envelop(string orgCode, string username, string stationName)
        => Envelope<AdjustBlockBoundaryCommand>.Create(
            this, orgCode, username, stationName, Id);

    /// <summary>
    /// Converts the command to an event with validation data
    /// </summary>
    public BlockBoundaryAdjustedEvent Accept(int fieldNumber, int pickRecordCount)
        => new(Id, PreviousBlockId, TargetBlockId, fieldNumber, ExpectedBoundary.Date, ProposedBoundary.Date, pickRecordCount);
}
