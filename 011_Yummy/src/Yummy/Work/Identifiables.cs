/*
 * Defines immutable records for creating a session and snapping a session's start time. Each
 * command can be wrapped in an envelope with the given org, user and station. Its Accept method
 * turns it into the matching event, copying the command's fields and setting the event stream to
 * 30.
 */
using System;
using System.Collections.Concurrent;
using Yummy.Types;
using ProtoBuf;
using Microsoft.Extensions.Logging;

namespace Yummy.Work
{
    public record CreateSessionCommand(System.Guid Id, System.Guid SessionGuid, System.DateTime WorkDate, string SessionTitle, string DivisionCode, int LocationId, int ActivityId, string StationName, System.DateTime StartTime, System.DateTime? FinishTime, System.DateTimeOffset CreatedAt, string OrgCode, int? HostSessionId) : IYummyCommand
    {
        public IEnvelope Envelop(string orgCode, string username, string stationName) => Envelope<CreateSessionCommand>.Create(this, orgCode, username, stationName);
        
        /// <summary>
        /// Passes every field positionally in constructor order, so adding or reordering a
        /// parameter in either record means changing this call.
        /// </summary>
        public SessionCreatedEvent Accept() => new SessionCreatedEvent(Id, SessionGuid, WorkDate, SessionTitle, DivisionCode, LocationId, ActivityId, StationName, StartTime, FinishTime, CreatedAt, OrgCode, HostSessionId, 30);
    }
    
    public record SessionCreatedEvent(System.Guid Id, System.Guid SessionGuid, System.DateTime WorkDate, string SessionTitle, string DivisionCode, int LocationId, int ActivityId, string StationName, System.DateTime StartTime, System.DateTime? FinishTime, System.DateTimeOffset CreatedAt, string OrgCode, int? HostSessionId, int EventStream = 30) : IYummyEvent
    {
        public IEnvelope Envelop(string orgCode, string username, string stationName) => Envelope<SessionCreatedEvent>.Create(this, orgCode, username, stationName);
    }
    
    public record SnapSessionOnCommand(System.Guid Id, int SessionId, System.DateTime StartTime) : IYummyCommand
    {
        public IEnvelope Envelop(string orgCode, string username, string stationName) => Envelope<SnapSessionOnCommand>.Create(this, orgCode, username, stationName);
        
        /// <summary>
        /// Unlike session creation, accepting needs a result supplied by the caller, which is
        /// carried into the event unchanged.
        /// </summary>
        public SessionSnappedOnEvent Accept(SessionTimeCommandResult result) => new SessionSnappedOnEvent(Id, SessionId, StartTime, result, 30);
    }
    
}
