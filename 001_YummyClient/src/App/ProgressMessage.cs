/*
 * Immutable progress report naming a job, an integer percent and text, as published by the FMS
 * download loop under job "downloadUpdate"; each instance gets a fresh Guid Id, and Envelop wraps
 * it with org, user and station.
 */
using Yummy.Types;

namespace Yummy.Client.App;

public class ProgressMessage : IMessage
{
    private readonly string job;
    private readonly int progressPercent;
    private readonly string message;

    public ProgressMessage( string job, int progressPercent, string message)
    {
        Id = Guid.NewGuid();
        this.job = job;
        this.progressPercent = progressPercent;
        this.message = message;
    }

    public IEnvelope Envelop(string orgCode, string username, string stationName)
    {
        return Envelope<ProgressMessage>.Create(this, orgCode, username, stationName);
    }

    public Guid Id { get; private set; }

    public string Job { get { return job; } }

    public int ProgressPercent { get { return progressPercent; } }

    public string Message { get { return message; } }
}
