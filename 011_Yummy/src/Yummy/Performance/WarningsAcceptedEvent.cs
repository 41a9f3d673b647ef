/*
 * Event listing the ids of warnings accepted together under one event id. Envelop wraps it with
 * org, user and station but passes no id.
 */
using Yummy.Types;

namespace Yummy.Performance;

public class WarningsAcceptedEvent(Guid id, Guid[] warningIds, int eventStream = 40) : IYummyEvent
{
    private readonly Guid id = id;

    /// <summary>
    /// The array is stored and returned as given, so callers share the same instance.
    /// </summary>
    private readonly Guid[] warningIds = warningIds;

    public int EventStream { get; private set; } = 40;

    public Guid Id
    {
        get
        {
            return this.id;
        }
    }

    public Guid[] WarningIds
    {
        get
        {
            return this.warningIds;
        }
    }

    public IEnvelope Envelop(string orgCode, string username, string stationName) => Envelope<WarningsAcceptedEvent>.Create(this, orgCode, username, stationName);
}
