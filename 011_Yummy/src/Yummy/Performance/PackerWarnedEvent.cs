/*
 * Event recording a warning issued against a packer: who issued it, for whom, when, and which
 * warning type name applies. Its values are read-only after construction, and Envelop wraps the
 * event with org, user and station details.
 */
using Yummy.List;
using Yummy.Types;

namespace Yummy.Performance;

public class PackerWarnedEvent(Guid id, DateTime issuedAt, int issuedBy, int issuedFor, string warningType, int eventStream = 50) : IYummyEvent
{
    private readonly Guid id = id;

    private readonly DateTime issuedAt = issuedAt;

    private readonly int issuedBy = issuedBy;

    private readonly int issuedFor = issuedFor;

    private readonly string warningType = warningType;

    /// <summary>
    /// Starts at 50 from this initializer, and only this class can change it.
    /// </summary>
    public int EventStream { get; private set; } = 50;

    public Guid Id
    {
        get
        {
            return this.id;
        }
    }

    public DateTime IssuedAt
    {
        get
        {
            return this.issuedAt;
        }
    }

    public int IssuedBy
    {
        get
        {
            return this.issuedBy;
        }
    }

    public int IssuedFor
    {
        get
        {
            return this.issuedFor;
        }
    }

    public string WarningType
    {
        get
        {
            return this.warningType;
        }
    }

    /// <summary>
    /// Unlike the warning-type events, no id is passed to Envelope.Create.
    /// </summary>
    public IEnvelope Envelop(string orgCode, string username, string stationName) => Envelope<PackerWarnedEvent>.Create(this, orgCode, username, stationName);
}
