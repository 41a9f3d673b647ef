/*
 * Event carrying a batch of Warning values issued under one id. Envelop wraps it and passes Id to
 * Envelope.Create.
 */
using Yummy.Types;

namespace Yummy.Performance;

public class WarningsIssuedEvent(Guid id, Warning[] warnings, int eventStream = 30) : IYummyEvent
{
    private readonly Guid id = id;

    /// <summary>
    /// Stored and returned as the same array reference, so a caller's changes show through
    /// Warnings.
    /// </summary>
    private readonly Warning[] warnings = warnings;

    public int EventStream { get; private set; } = 30;

    public Guid Id
    {
        get
        {
            return this.id;
        }
    }

    public Warning[] Warnings
    {
        get
        {
            return this.warnings;
        }
    }

    public IEnvelope Envelop(string orgCode, string username, string stationName) => Envelope<WarningsIssuedEvent>.Create(this, orgCode, username, stationName, Id);
}
