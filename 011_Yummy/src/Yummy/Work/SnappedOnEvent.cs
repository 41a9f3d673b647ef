/*
 * Immutable event recording that work on a set of records started at a given time; its values are
 * fixed in the constructor, and it wraps itself with org, user and station.
 */
namespace Yummy.Work;

using System;

using Yummy.Types;

public class SnappedOnEvent : IYummyEvent
{
    private readonly Guid id;

    public SnappedOnEvent(Guid id, DateTime startTime, int[] recordIds, int eventStream = 30)
    {
        this.id = id;
        StartTime = startTime;
        RecordIds = recordIds;
    }

    public IEnvelope Envelop(string orgCode, string username, string stationName)
    {
        return Envelope<SnappedOnEvent>.Create(this, orgCode, username, stationName);
    }

    public Guid Id => id;

    public DateTime StartTime { get; private set; }
    public int[] RecordIds { get; private set; }
    /// <summary>
    /// Always reports stream 30.
    /// </summary>
    public int EventStream => 30;
}
