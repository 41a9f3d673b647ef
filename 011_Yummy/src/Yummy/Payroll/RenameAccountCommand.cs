/*
 * Command to rename an account, holding both the old and the new name so the resulting event
 * records the change.
 */
using System;
using Yummy.Types;

namespace Yummy.Payroll
{
    public class RenameAccountCommand : IYummyCommand
    {
        public Guid Id { get; private set; }
        public int AccountId { get; private set; }
        public string OldName { get; private set; }
        public string NewName { get; private set; }

        public RenameAccountCommand(Guid id, int accountId, string oldName, string newName)
        {
            this.Id = id;
            this.AccountId = accountId;
            this.OldName = oldName;
            this.NewName = newName;
        }

        public IEnvelope Envelop(string orgCode, string username, string stationName)
        {
            // A new random Guid is passed on every Envelop call, so enveloping the same command
            // twice gives different values.
            return Envelope<RenameAccountCommand>.Create(this, orgCode, username, stationName, Guid.NewGuid());
        }

        public AccountRenamedEvent Accept()
        {
            // The event reuses the command's Id instead of generating a new Guid.
            return new AccountRenamedEvent(this.Id, this.AccountId, this.OldName, this.NewName);
        }
    }
}
