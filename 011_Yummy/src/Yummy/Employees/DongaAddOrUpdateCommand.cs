/*
 * A command that carries one Donga to be added or updated. Its properties have private setters, so
 * they are fixed in the constructor. Envelop uses the Create overload that takes no id.
 */
using System;
using Yummy.Types;

namespace Yummy.Employees
{
    public class DongaAddOrUpdateCommand : IYummyCommand
    {
        public Guid Id { get; private set; }

        public Donga Donga { get; private set; }
        public DongaAddOrUpdateCommand(Guid id, Donga donga)
        {
            Id = id;
            Donga = donga;
        }
        public IEnvelope Envelop(string orgCode, string username, string stationName)
        {
            return Envelope<DongaAddOrUpdateCommand>.Create(this, orgCode, username, stationName);
        }
    }
}
