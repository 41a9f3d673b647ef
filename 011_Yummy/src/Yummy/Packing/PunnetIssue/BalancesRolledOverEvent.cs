using Yummy.Types;

namespace Yummy.Packing.PunnetIssue;

/// <summary>
/// The packers' closing punnet balances of a week were carried over as the next week's openings.
/// </summary>
public class BalancesRolledOverEvent(Guid id, DateTime weekStart) : IYummyEvent
{
    public Guid Id => id;
    public DateTime WeekStart => weekStart;
    public int EventStream => 53;

    public IEnvelope Envelop(string orgCode, string username, string stationName)
    {
        return Envelope<BalancesRolledOverEvent>.Create(this, orgCode, username, stationName);
    }
}
