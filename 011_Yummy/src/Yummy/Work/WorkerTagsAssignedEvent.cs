namespace Yummy.Work;

using System;
using System.Collections.Generic;

using Yummy.Types;

/// <summary>
/// Username and StationName are stored on the event itself, apart from the values handed to
/// Envelop.
/// </summary>
public class WorkerTagsAssignedEvent : IYummyEvent, IDontClogTheLog
{
    //It's important to record the user separately here,
    //because it might be useful to know which system administrator assigned badges for this person.

    //Similarly, stationName is already recorded in the session, but having the station independently recorded is quite useful.
    public WorkerTagsAssignedEvent(
        Guid id,
        IEnumerable<WorkerTag> tags,
        string username,
        string stationName,
        WorkerTagDomain thing,
        int? locationId,
        DateTimeOffset timeAssigned,
        int eventStream = 30)
    {
        Id = id;
        // Tags keeps the sequence exactly as passed, unmaterialised, so a lazy query would be
        // re-run on each enumeration.
        Tags = tags;
        Username = username;
        StationName = stationName;
        Thing = thing;
        LocationId = locationId;
        TimeAssigned = timeAssigned;
        EventStream = eventStream;
    }

    public Guid Id { get; private set; }

    public IEnumerable<WorkerTag> Tags { get; private set; }

    public string Username { get; private set; }

    public string StationName { get; private set; }

    public WorkerTagDomain Thing { get; private set; }

    public int? LocationId { get; private set; }
    public DateTimeOffset TimeAssigned { get; private set; }

    public int EventStream { get; private set; }

    public IEnvelope Envelop(string orgCode, string username, string stationName)
    {
        // This is the only event shown that passes its own Id to the envelope as objectKey.
        return Envelope<WorkerTagsAssignedEvent>.Create(
            this,
            orgCode: orgCode,
            username: username,
            stationName: stationName,
            aggregateId: this.Id);
    }
}
