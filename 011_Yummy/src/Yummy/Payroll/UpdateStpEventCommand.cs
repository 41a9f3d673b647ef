/*
 * Command to update an STP event, carrying the STP Guid, a payload and a regeneration date. Its
 * envelope is created with StpGuid as the final argument.
 */
using System;
using Yummy.Types;

namespace Yummy.Payroll
{
    public class UpdateStpEventCommand : IYummyCommand
    {
        public Guid Id { get; private set; }
        public Guid StpGuid { get; private set; }
        public string Payload { get; private set; }
        public DateTimeOffset RegenDate { get; private set; }

        public UpdateStpEventCommand(Guid id, Guid stpGuid, string payload, DateTimeOffset regenDate)
        {
            this.Id = id;
            this.StpGuid = stpGuid;
            this.Payload = payload;
            this.RegenDate = regenDate;
        }

        public IEnvelope Envelop(string orgCode, string username, string stationName)
        {
            return Envelope<UpdateStpEventCommand>.Create(this, orgCode, username, stationName, StpGuid);
        }

        /// <summary>
        /// The event's date comes from the regenTime argument, not from the RegenDate property. The
        /// event gets a new Id and does not carry the Payload.
        /// </summary>
        public StpUpdatedEvent Accept(DateTimeOffset regenTime)
        {
            return new StpUpdatedEvent(
                id: Guid.NewGuid(),
                stpGuid: this.StpGuid,
                regenDate: regenTime);
        }
    }
}
