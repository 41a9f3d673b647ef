/*
 * Event recording a warning issued against a picker tray. The tray is identified by its number
 * rather than by a worker, alongside the issuer, the time and the warning type name. Envelop wraps
 * it with org, user and station details.
 */
using Yummy.List;
using Yummy.Types;

namespace Yummy.Performance;

public class PickerTrayWarnedEvent(Guid id, DateTime issuedAt, int issuedBy, int trayNumber, string warningType, int eventStream = 40) : IYummyEvent
{
    private readonly Guid id = id;

    private readonly DateTime issuedAt = issuedAt;

    private readonly int issuedBy = issuedBy;

    private readonly int trayNumber = trayNumber;

    private readonly string warningType = warningType;

    /// <summary>
    /// Starts at 40 from this initializer, the same as WarningsAcceptedEvent, and only this class
    /// can change it.
    /// </summary>
    public int EventStream { get; private set; } = 40;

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

    public int TrayNumber
    {
        get
        {
            return this.trayNumber;
        }
    }

    public string WarningType
    {
        get
        {
            return this.warningType;
        }
    }

    public IEnvelope Envelop(string orgCode, string username, string stationName) => Envelope<PickerTrayWarnedEvent>.Create(this, orgCode, username, stationName);
}
