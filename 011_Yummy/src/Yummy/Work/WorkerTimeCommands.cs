namespace Yummy.Work;

using System;

using Yummy.Types;

/// <summary>
/// Clocks the time rows named by RecordIds on at StartTime.
/// </summary>
public record SnapOnCommand(Guid Id, DateTime StartTime, int[] RecordIds) : IYummyCommand
{
    public IEnvelope Envelop(string orgCode, string username, string stationName)
        => Envelope<SnapOnCommand>.Create(this, orgCode, username, stationName);

    /// <summary>
    /// The event carries this command's Id, so the request and the recorded change pair up.
    /// </summary>
    public SnappedOnEvent Accept() => new SnappedOnEvent(Id, StartTime, RecordIds);
}

/// <summary>
/// Clocks the time rows named by RecordIds off at FinishTime.
/// </summary>
public record SnapOffCommand(Guid Id, DateTime FinishTime, int[] RecordIds) : IYummyCommand
{
    public IEnvelope Envelop(string orgCode, string username, string stationName)
        => Envelope<SnapOffCommand>.Create(this, orgCode, username, stationName);

    public SnappedOffEvent Accept() => new SnappedOffEvent(Id, FinishTime, RecordIds);
}

/// <summary>
/// Corrects a session's times by hand; only the values given change, lunch in hours.
/// </summary>
public record SetSessionTimeCommand(Guid Id, int SessionId, DateTime? StartTime = null, DateTime? FinishTime = null, float? LunchTime = null) : IYummyCommand
{
    public IEnvelope Envelop(string orgCode, string username, string stationName)
        => Envelope<SetSessionTimeCommand>.Create(this, orgCode, username, stationName);

    public SessionTimeSetEvent Accept() => new SessionTimeSetEvent(Id, SessionId, StartTime, FinishTime, LunchTime);
}
