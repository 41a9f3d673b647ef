/*
 * Event produced by DeleteWarningTypeCommand.Accept, holding the id and the removed warning type.
 * Envelop wraps it and passes the id to Envelope.Create.
 */
using Yummy.List;
using Yummy.Types;

namespace Yummy.Performance;

public class WarningTypeDeletedEvent(Guid id, WarningType warningType, int eventStream = 30) : IYummyEvent
{
    private readonly Guid id = id;

    private readonly WarningType warningType = warningType;

    /// <summary>
    /// Starts at 30, as for the added and edited events, and only this class changes it.
    /// </summary>
    public int EventStream { get; private set; } = 30;
    public Guid Id
    {
        get
        {
            return this.id;
        }
    }

    public WarningType WarningType
    {
        get
        {
            return this.warningType;
        }
    }

    public IEnvelope Envelop(string orgCode, string username, string stationName) => Envelope<WarningTypeDeletedEvent>.Create(this, orgCode, username, stationName, id);
}
