/*
 * Successful-authentication event record; Envelop wraps it with organisation code, username and
 * station name via Envelope<AuthenticationSucceeded>.Create.
 */
using System;
using Yummy.Types;

namespace Yummy.Central
{
    public record AuthenticationSucceeded(Guid Id, string Username, int EventStream = 5) : IYummyEvent
    {
        public IEnvelope Envelop(string orgCode, string username, string stationName)
        {
            return Envelope<AuthenticationSucceeded>.Create(this, orgCode, username, stationName);
        }
    }
}
