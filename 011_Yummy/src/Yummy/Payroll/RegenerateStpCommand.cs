/*
 * Command to regenerate an STP record identified by StpGuid, carrying a payload. Its envelope is
 * created with StpGuid as the final argument rather than null or a fresh Guid.
 */
using System;
using Yummy.Types;

namespace Yummy.Payroll
{
    public class RegenerateStpCommand : IYummyCommand
    {
        public Guid Id { get; private set; }
        public Guid StpGuid { get; private set; }
        public string Payload { get; private set; }

        public RegenerateStpCommand(Guid id, Guid stpGuid, string payload)
        {
            this.Id = id;
            StpGuid = stpGuid;
            Payload = payload;
        }

        public IEnvelope Envelop(string orgCode, string username, string stationName)
        {
            return Envelope<RegenerateStpCommand>.Create(this, orgCode, username, stationName, StpGuid);
        }

        /// <summary>
        /// The event gets a fresh Guid and the caller's time. Neither the command's Id nor its
        /// Payload is copied into it.
        /// </summary>
        public StpRegeneratedEvent Accept(DateTimeOffset regenTime)
        {
            return new StpRegeneratedEvent(
                id: Guid.NewGuid(),
                stpGuid: this.StpGuid,
                regenDate: regenTime);
        }
    }
}
