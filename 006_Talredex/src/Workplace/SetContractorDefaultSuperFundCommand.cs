/*
 * Command that sets a contractor's default super fund by USI, and its outcome carrying the USI and
 * an optional fund name.
 */
using Talredex.Security;
using System;

namespace Talredex.Workplace
{
    [CommandPermission("people.payroll", false)]
    public sealed record class SetContractorDefaultSuperFundCommand(Guid MessageGuid, int ContractorId, string Usi) : IWorkerCommand;

    public sealed record class SetContractorDefaultSuperFundOutcome(int ContractorId, string Usi, string? FundName);
}
