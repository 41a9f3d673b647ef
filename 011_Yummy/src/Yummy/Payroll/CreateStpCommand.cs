using System;
using Yummy.Types;

namespace Yummy.Payroll
{
    /// <summary>
    /// Stores a newly made STP history record with its payload.
    /// </summary>
    public class CreateStpCommand : IYummyCommand
    {
        public Guid Id { get; private set; }
        public StpHistory Stp { get; private set; }

        public CreateStpCommand(Guid id, StpHistory stp)
        {
            this.Id = id;
            Stp = stp;
        }

        /// <summary>
        /// Enveloped under the record's guid, like the other STP commands.
        /// </summary>
        public IEnvelope Envelop(string orgCode, string username, string stationName)
        {
            return Envelope<CreateStpCommand>.Create(this, orgCode, username, stationName, Stp.Guid);
        }
    }
}
