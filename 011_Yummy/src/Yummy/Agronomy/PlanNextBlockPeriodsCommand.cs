/*
 * Requests planning from a source date range to a target date range for a list of items. Accept
 * turns the request into the planned event and records the created and unchanged counts the caller
 * passes in.
 */
using Talredex.Security;
using Yummy.Types;

namespace Yummy.Agronomy;

[CommandPermission("setup.farm", requiresSuperAdmin: false)]
public sealed record PlanNextBlockPeriodsCommand(
    Guid Id,
    System.DateTime SourceEffectiveDate,
    System.DateTime? SourceExpiryDate,
    System.DateTime TargetEffectiveDate,
    System.DateTime? TargetExpiryDate,
    IReadOnlyList<PlanNextBlockPeriodItem> Items
) : IYummyCommand
{
    public IEnvelope Envelop(string orgCode, string username, string stationName)
    {
        return Yummy.Types.Envelope<PlanNextBlockPeriodsCommand>.Create(this, orgCode, username, stationName, Id);
    }

    public BlockPeriodsPlannedEvent Accept(int createdCount, int unchangedCount)
    {
        // Dates are cut to their .Date part, so any time of day becomes midnight, and null expiry
        // dates stay null. The event reuses the command's Id.
        return new BlockPeriodsPlannedEvent(
            Id,
            SourceEffectiveDate.Date,
            SourceExpiryDate?.Date,
            TargetEffectiveDate.Date,
            TargetExpiryDate?.Date,
            createdCount,
            unchangedCount,
            (int)EventStreamEnum.BlockPeriodPlanning);
    }
}
