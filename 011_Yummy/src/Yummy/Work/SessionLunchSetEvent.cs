/*
 * Event recording that a session's lunch time was set, with its result; Envelop wraps this
 * instance with organisation, user and station details.
 */
namespace Yummy.Work
{
    using System;

    using Yummy.Types;

    public record SessionLunchSetEvent(Guid Id, int SessionId, float LunchTime, 
	    SessionTimeCommandResult Result, int EventStream = 30
    ) : IYummyEvent
    {
        public IEnvelope Envelop(string orgCode, string username, string stationName)
        {
            return Envelope<SessionLunchSetEvent>.Create(this, orgCode, username, stationName);
        }
    }
}
