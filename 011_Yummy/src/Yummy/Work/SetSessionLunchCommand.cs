/*
 * Command to set a session's lunch time; Envelop wraps it for sending, and Accept turns it into
 * its event once a result exists.
 */
namespace Yummy.Work
{
    using System;

    using Yummy.Types;

    public record SetSessionLunchCommand(Guid Id, int SessionId, float LunchTime) : IYummyCommand
    {
	    public IEnvelope Envelop(string orgCode, string username, string stationName)
	    {
		    return Envelope<SetSessionLunchCommand>.Create(this, orgCode, username, stationName);
	    }

	    /// <summary>
	    /// The event reuses the command's Id, so both can be matched; EventStream keeps its default
	    /// of 30.
	    /// </summary>
	    public SessionLunchSetEvent Accept(SessionTimeCommandResult result)
	    {
		    return new SessionLunchSetEvent(this.Id, this.SessionId, this.LunchTime, result);
	    }
    }
}
