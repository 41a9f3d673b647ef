/*
 * Holds the result of a plan as an event: source and target date ranges plus counts of created and
 * unchanged items. Envelop passes the event's own Id as the last argument.
 */
using Yummy.Types;

namespace Yummy.Agronomy;

public sealed record BlockPeriodsPlannedEvent(
    Guid Id,
    System.DateTime SourceEffectiveDate,
    System.DateTime? SourceExpiryDate,
    System.DateTime TargetEffectiveDate,
    System.DateTime? TargetExpiryDate,
    int CreatedCount,
    int UnchangedCount,
    int EventStream = (int)EventStreamEnum.BlockPeriodPlanning
 ) : IYummyEvent
{
    public IEnvelope Envelop(string orgCode, string username, string stationName)
    {
        return Yummy.Types.Envelope<BlockPeriodsPlannedEvent>.Create(this, orgCode, username, stationName, Id);
    }
}
