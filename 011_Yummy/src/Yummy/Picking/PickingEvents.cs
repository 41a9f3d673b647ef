/*
 * Defines picking commands and the events they turn into. Each command's Accept builds its
 * matching event. Every command and event can wrap itself for transport through Envelop, with the
 * organisation code, username and station name attached. The events are all marked IStayLocal and
 * report event stream 40. PickingWorkerDayTransferPreview is a mutable protobuf object holding one
 * source employee's pick records and time records for one work date and session.
 */
using System;
using System.Collections.Generic;

using Newtonsoft.Json;

using ProtoBuf;

using Yummy.Types;
using Yummy.Work;

namespace Yummy.Picking;

public class ClientDeletePickRecordCommand : IYummyCommand
{
    private readonly Guid id;
    private readonly Guid pickRecordGuid;

    public ClientDeletePickRecordCommand(Guid id, Guid pickRecordGuid)
    {
        this.id = id;
        this.pickRecordGuid = pickRecordGuid;
    }
    /// <summary>
    /// The event gets a newly generated Guid rather than this command's id, so only the pick record
    /// Guid carries over.
    /// </summary>
    public ClientPickRecordDeletedEvent Accept()
    {
        return new ClientPickRecordDeletedEvent(Guid.NewGuid(), pickRecordGuid);
    }

    public Guid Id => id;

    public Guid PickRecordGuid => pickRecordGuid;

    /// <summary>
    /// The pick record Guid is handed to Envelope.Create as an extra argument, which the fix-block
    /// and transfer envelopes do not pass.
    /// </summary>
    public IEnvelope Envelop(string orgCode, string username, string stationName)
    {
        return Envelope<ClientDeletePickRecordCommand>.Create(this, orgCode, username, stationName, pickRecordGuid);
    }
}

[ProtoContract(SkipConstructor = true)]
public class ClientPickRecordDeletedEvent : IYummyEvent, IStayLocal
{
    public ClientPickRecordDeletedEvent(Guid id, Guid pickRecordGuid)
    {
        Id = id;
        PickRecordGuid = pickRecordGuid;
    }

    /// <summary>
    /// Both serialisers ignore EventStream, so it is never written out, and every instance reads
    /// 40, including deserialised ones.
    /// </summary>
    [ProtoIgnore]
    [JsonIgnore]
    public int EventStream => 40;

    [ProtoMember(1)]
    public Guid Id { get; private set; }

    [ProtoMember(2)]
    public Guid PickRecordGuid { get; private set; }

    public IEnvelope Envelop(string orgCode, string username, string stationName)
    {
        return Envelope<ClientPickRecordDeletedEvent>.Create(this, orgCode, username, stationName, PickRecordGuid);
    }
}

/// <summary>
/// Accept copies every field into the event under a new Guid. The PickRecordIds array reference is
/// shared, not copied, so the command and its event point at the same array.
/// </summary>
public record FixPickBlockCommand(Guid Id, DateTime WorkDate, string DivisionCode, int OldLocationId, int NewLocationId, int OldBlockId, string OldBlockName, int NewBlockId, string NewBlockName, int[] PickRecordIds) : IYummyCommand
{
    public PickBlockFixedEvent Accept() => new(Guid.NewGuid(), WorkDate, DivisionCode, OldLocationId, NewLocationId, OldBlockId, OldBlockName, NewBlockId, NewBlockName, PickRecordIds, EventStream: 40);
    public IEnvelope Envelop(string orgCode, string username, string stationName) => Envelope<FixPickBlockCommand>.Create(this, orgCode, username, stationName);
}

/// <summary>
/// Unlike the class-based events, EventStream here is a positional parameter that defaults to 40,
/// so a caller could supply another value. Record equality compares PickRecordIds by array
/// reference, not by contents.
/// </summary>
public record PickBlockFixedEvent(Guid Id, DateTime WorkDate, string DivisionCode, int OldLocationId, int NewLocationId, int OldBlockId, string OldBlockName, int NewBlockId, string NewBlockName, int[] PickRecordIds, int EventStream = 40) : IYummyEvent, IStayLocal
{
    public IEnvelope Envelop(string orgCode, string username, string stationName)
    {
        return Envelope<PickBlockFixedEvent>.Create(this, orgCode, username, stationName);
    }
}

/// <summary>
/// The protobuf tags do not follow declaration order (SessionId is 5, the lists are 3 and 4). The
/// tags, not the order, must stay fixed for already serialised data to read back. A new instance
/// starts with empty lists rather than null.
/// </summary>
[ProtoContract]
public sealed class PickingWorkerDayTransferPreview
{
    [ProtoMember(1)]
    public DateTime WorkDate { get; set; }

    [ProtoMember(2)]
    public int SourceEmployeeId { get; set; }

    [ProtoMember(5)]
    public int SessionId { get; set; }

    [ProtoMember(3)]
    public List<PickRecord> PickRecords { get; set; } = new();

    [ProtoMember(4)]
    public List<TimesheetRecordDto> TimeRecords { get; set; } = new();
}

public sealed class TransferPickingWorkerDayCommand : IYummyCommand
{
    public TransferPickingWorkerDayCommand(Guid id, int sessionId, DateTime workDate, int sourceEmployeeId, int destinationEmployeeId)
    {
        Id = id;
        SessionId = sessionId;
        // .Date drops the time of day, so 14:30 on a given day becomes 00:00 of that same day.
        WorkDate = workDate.Date;
        SourceEmployeeId = sourceEmployeeId;
        DestinationEmployeeId = destinationEmployeeId;
    }

    public Guid Id { get; }
    public int SessionId { get; }
    public DateTime WorkDate { get; }
    public int SourceEmployeeId { get; }
    public int DestinationEmployeeId { get; }
    /// <summary>
    /// The caller supplies both counts. Unlike the delete and fix-block commands, the event reuses
    /// this command's Id.
    /// </summary>
    public PickingWorkerDayTransferredEvent Accept(int pickRecordCount, int timeRecordCount)
        => new(Id, SessionId, WorkDate, SourceEmployeeId, DestinationEmployeeId, pickRecordCount, timeRecordCount);
    public IEnvelope Envelop(string orgCode, string username, string stationName)
        => Envelope<TransferPickingWorkerDayCommand>.Create(this, orgCode, username, stationName);
}

/// <summary>
/// SkipConstructor means deserialisation bypasses the constructor, so the .Date truncation there
/// only applies to events built in code.
/// </summary>
[ProtoContract(SkipConstructor = true)]
public sealed class PickingWorkerDayTransferredEvent : IYummyEvent, IStayLocal
{
    public PickingWorkerDayTransferredEvent(Guid id, int sessionId, DateTime workDate, int sourceEmployeeId, int destinationEmployeeId, int pickRecordCount, int timeRecordCount)
    {
        Id = id;
        SessionId = sessionId;
        WorkDate = workDate.Date;
        SourceEmployeeId = sourceEmployeeId;
        DestinationEmployeeId = destinationEmployeeId;
        PickRecordCount = pickRecordCount;
        TimeRecordCount = timeRecordCount;
    }

    [ProtoIgnore]
    [JsonIgnore]
    public int EventStream => 40;

    [ProtoMember(1)]
    public Guid Id { get; private set; }

    [ProtoMember(2)]
    public DateTime WorkDate { get; private set; }

    [ProtoMember(3)]
    public int SourceEmployeeId { get; private set; }

    [ProtoMember(4)]
    public int DestinationEmployeeId { get; private set; }

    [ProtoMember(5)]
    public int PickRecordCount { get; private set; }

    [ProtoMember(6)]
    public int TimeRecordCount { get; private set; }

    [ProtoMember(7)]
    public int SessionId { get; private set; }

    public IEnvelope Envelop(string orgCode, string username, string stationName)
        => Envelope<PickingWorkerDayTransferredEvent>.Create(this, orgCode, username, stationName);
}
