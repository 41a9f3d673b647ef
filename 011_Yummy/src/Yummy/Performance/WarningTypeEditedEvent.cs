/*
 * Event produced by EditWarningTypeCommand.Accept, keeping the warning type before and after the
 * edit under one id. Envelop wraps it and passes the id to Envelope.Create.
 */
using Yummy.List;
using Yummy.Types;

namespace Yummy.Performance;

public class WarningTypeEditedEvent(Guid id, WarningType oldWarningType, WarningType newWarningType, int eventStream = 30) : IYummyEvent
{
    private readonly Guid id = id;

    private readonly WarningType oldWarningType = oldWarningType;

    private readonly WarningType newWarningType = newWarningType;

    /// <summary>
    /// Starts at 30 from this initializer, and only this class can change it.
    /// </summary>
    public int EventStream { get; private set; } = 30;

    public Guid Id
    {
        get { return id; }
    }

    public WarningType OldWarningType
    {
        get { return  oldWarningType; }
    }

    public WarningType NewWarningType
    {
        get { return newWarningType; }
    }

    public IEnvelope Envelop(string orgCode, string username, string stationName) => Envelope<WarningTypeEditedEvent>.Create(this, orgCode, username, stationName, id);
}
