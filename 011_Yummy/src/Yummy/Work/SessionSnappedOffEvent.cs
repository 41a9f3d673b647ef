/*
 * Event recording a session's finish time and the command's result; Envelop wraps this instance
 * with organisation, user and station details.
 */
namespace Yummy.Work
{
    using System;

    using Yummy.Types;

    public record SessionSnappedOffEvent(Guid Id, int SessionId, 
		DateTime FinishTime, SessionTimeCommandResult Result, int EventStream = 30
    ) : IYummyEvent
    {
        public IEnvelope Envelop(string orgCode, string username, string stationName)
        {
            return Envelope<SessionSnappedOffEvent>.Create(this, orgCode, username, stationName);
        }
    }
}
