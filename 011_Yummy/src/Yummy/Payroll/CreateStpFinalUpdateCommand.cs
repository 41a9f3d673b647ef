using System;
using Yummy.Types;

namespace Yummy.Payroll
{
    /// <summary>
    /// Stores a newly made end of financial year final STP record with its payload.
    /// </summary>
    public class CreateStpFinalUpdateCommand : IYummyCommand
    {
        public Guid Id { get; private set; }
        public StpHistory Stp { get; private set; }

        public CreateStpFinalUpdateCommand(Guid id, StpHistory stp)
        {
            this.Id = id;
            Stp = stp;
        }

        /// <summary>
        /// Enveloped under the record's guid, like the other STP commands.
        /// </summary>
        public IEnvelope Envelop(string orgCode, string username, string stationName)
        {
            return Envelope<CreateStpFinalUpdateCommand>.Create(this, orgCode, username, stationName, Stp.Guid);
        }
    }
}
