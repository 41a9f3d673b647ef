/*
 * Failed-authentication event holding the username and a message; Envelop wraps it in an envelope
 * tagged with organisation code, username and station.
 */
using System;
using Yummy.Types;

namespace Yummy.Central
{
    public record AuthenticationFailed(Guid Id, string Username, string Message, int EventStream = 5) : IYummyEvent
    {
        public IEnvelope Envelop(string orgCode, string username, string stationName)
        {
            return Envelope<AuthenticationFailed>.Create(this, orgCode, username, stationName);
        }
    }
}
