/*
 * Immutable report of whether the internet is reachable, with a text message; each instance gets a
 * fresh Guid Id, and Envelop wraps it with org code, username and station name.
 */
using Yummy.Types;

namespace Yummy.Client.App;

public class InternetStateMessage : IMessage
{
    private readonly bool connected;
    private readonly string message;

    public InternetStateMessage(bool connected, string message)
    {
        Id = Guid.NewGuid();
        this.connected = connected;
        this.message = message;
    }

    public IEnvelope Envelop(string orgCode, string username, string stationName)
    {
        return Envelope<InternetStateMessage>.Create(this, orgCode, username, stationName);
    }

    public Guid Id { get; private set; }

    public bool Connected { get { return connected; } }

    public string Message { get { return message; } }
}
