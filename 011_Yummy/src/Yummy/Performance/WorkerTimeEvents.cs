namespace Yummy.Work;

using System;

using Yummy.Types;

/// <summary>
/// The time records listed were clocked off at FinishTime (see SnappedOnEvent).
/// </summary>
public class SnappedOffEvent : IYummyEvent
{
    public SnappedOffEvent(Guid id, DateTime finishTime, int[] recordIds)
    {
        Id = id;
        FinishTime = finishTime;
        RecordIds = recordIds;
    }

    public IEnvelope Envelop(string orgCode, string username, string stationName)
        => Envelope<SnappedOffEvent>.Create(this, orgCode, username, stationName);

    public Guid Id { get; private set; }
    public DateTime FinishTime { get; private set; }
    public int[] RecordIds { get; private set; }
    public int EventStream => YummyEventStreams.Work;
}

/// <summary>
/// The time records listed were given a lunch break of LunchTime hours.
/// </summary>
public class LunchSetEvent : IYummyEvent
{
    public LunchSetEvent(Guid id, float lunchTime, int[] recordIds)
    {
        Id = id;
        LunchTime = lunchTime;
        RecordIds = recordIds;
    }

    public IEnvelope Envelop(string orgCode, string username, string stationName)
        => Envelope<LunchSetEvent>.Create(this, orgCode, username, stationName);

    public Guid Id { get; private set; }
    public float LunchTime { get; private set; }
    public int[] RecordIds { get; private set; }
    public int EventStream => YummyEventStreams.Work;
}
