using System;
using Yummy.Types;

namespace Yummy.Payroll
{
    /// <summary>
    /// Adds a custom deduction pay item type by description; the server gives it its id.
    /// </summary>
    public record AddCustomDeductionCommand(Guid Id, string Description) : IYummyCommand
    {
        public IEnvelope Envelop(string orgCode, string username, string stationName)
            => Envelope<AddCustomDeductionCommand>.Create(this, orgCode, username, stationName, Guid.NewGuid());
    }

    /// <summary>
    /// The custom deduction pay item type PayslipItemTypeId was added.
    /// </summary>
    public record CustomDeductionAddedEvent(Guid Id, int PayslipItemTypeId, string Description, int EventStream = YummyEventStreams.Payroll) : IYummyEvent
    {
        public IEnvelope Envelop(string orgCode, string username, string stationName)
            => Envelope<CustomDeductionAddedEvent>.Create(this, orgCode, username, stationName, Guid.NewGuid());
    }

    /// <summary>
    /// Archives (or, with Archive false, restores) pay item type AccountId; Accept gives the event
    /// with the same id.
    /// </summary>
    public record ArchiveAccountCommand(Guid Id, int AccountId, bool Archive) : IYummyCommand
    {
        public IEnvelope Envelop(string orgCode, string username, string stationName)
            => Envelope<ArchiveAccountCommand>.Create(this, orgCode, username, stationName, Guid.NewGuid());

        public AccountArchivedEvent Accept() => new(Id, AccountId, Archive);
    }

    public record AccountArchivedEvent(Guid Id, int AccountId, bool Archived, int EventStream = YummyEventStreams.Payroll) : IYummyEvent
    {
        public IEnvelope Envelop(string orgCode, string username, string stationName)
            => Envelope<AccountArchivedEvent>.Create(this, orgCode, username, stationName, Guid.NewGuid());
    }
}
