namespace Yummy.Work;

using System;

using Yummy.Types;

/// <summary>
/// The time rows named by RecordIds were clocked off at FinishTime.
/// </summary>
public class SnappedOffEvent : IYummyEvent
{
    private readonly Guid id;

    public SnappedOffEvent(Guid id, DateTime finishTime, int[] recordIds, int eventStream = 30)
    {
        this.id = id;
        FinishTime = finishTime;
        RecordIds = recordIds;
    }

    public IEnvelope Envelop(string orgCode, string username, string stationName)
    {
        return Envelope<SnappedOffEvent>.Create(this, orgCode, username, stationName);
    }

    public Guid Id => id;

    public DateTime FinishTime { get; private set; }
    public int[] RecordIds { get; private set; }
    public int EventStream => 30;
}

/// <summary>
/// The time rows named by RecordIds now have LunchTime hours of lunch.
/// </summary>
public class LunchSetEvent : IYummyEvent
{
    private readonly Guid id;

    public LunchSetEvent(Guid id, float lunchTime, int[] recordIds, int eventStream = 30)
    {
        this.id = id;
        LunchTime = lunchTime;
        RecordIds = recordIds;
    }

    public IEnvelope Envelop(string orgCode, string username, string stationName)
    {
        return Envelope<LunchSetEvent>.Create(this, orgCode, username, stationName);
    }

    public Guid Id => id;

    public float LunchTime { get; private set; }
    public int[] RecordIds { get; private set; }
    public int EventStream => 30;
}

/// <summary>
/// A manual correction of a session's times; only the values given change, lunch in hours.
/// </summary>
public record SessionTimeSetEvent(Guid Id, int SessionId, DateTime? StartTime, DateTime? FinishTime, double? LunchTime,
    int EventStream = 30) : IYummyEvent
{
    public IEnvelope Envelop(string orgCode, string username, string stationName)
    {
        return Envelope<SessionTimeSetEvent>.Create(this, orgCode, username, stationName);
    }
}
