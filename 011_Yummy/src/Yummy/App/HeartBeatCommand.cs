/*
 * A queued command carrying an id and a message. Accept turns it into a heartbeat event with a
 * fresh id but the same message, and Envelop wraps the command with org, user and station.
 */
using Yummy.Types;

namespace Yummy.App;

public class HeartBeatCommand : IYummyQueuedCommand
{
    private readonly Guid id;
    private readonly string message;

    public HeartBeatCommand(Guid id, string message)
    {
        this.id = id;
        this.message = message;
    }


    public HeartBeatEvent Accept()
    {
        return new HeartBeatEvent(Guid.NewGuid(), this.message);
    }

    public IEnvelope Envelop(string orgCode, string username, string stationName)
    {
        return Envelope<HeartBeatCommand>.Create(this, orgCode, username, stationName);
    }


    public Guid Id => id;

  
    public string Message => message;
}
