/*
 * An event carrying an id and a message, filed under the health-message stream and wrapped with
 * org, user and station by Envelop.
 */
using Yummy.Types;

namespace Yummy.App;

public class HeartBeatEvent : IYummyEvent
{
    
    private readonly Guid id;
    private readonly string message;

    public HeartBeatEvent(Guid id, string message)
    {
        this.id = id;
        this.message = message;
    }
    
 
    public IEnvelope Envelop(string orgCode, string username, string stationName)
    {
        return Envelope<HeartBeatEvent>.Create(this, orgCode, username, stationName);
    }

    /// <summary>
    /// The stream is reported as the enum member's int value.
    /// </summary>
    public int EventStream => (int) YummyStreamType.HealthMessage;

    public Guid Id => id;

    public string Message => message;
}
