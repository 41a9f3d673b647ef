/*
 * Event recording a session's start time and the command's result; Envelop wraps this instance
 * with organisation, user and station details.
 */
namespace Yummy.Work
{
    using System;

    using Yummy.Types;

    public record SessionSnappedOnEvent(Guid Id, int SessionId, DateTime StartTime,
	    SessionTimeCommandResult Result,
        int EventStream = 30
    ) : IYummyEvent
    {
        public IEnvelope Envelop(string orgCode, string username, string stationName)
        {
            return Envelope<SessionSnappedOnEvent>.Create(this, orgCode, username, stationName);
        }
    }
}
