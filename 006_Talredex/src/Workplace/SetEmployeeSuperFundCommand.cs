/*
 * Command that assigns one super fund by USI to several employees; the outcome reports an optional
 * fund name and how many were updated.
 */
using Talredex.Security;
using System;

namespace Talredex.Workplace
{
    [CommandPermission("people.payroll", false)]
    public sealed record class SetEmployeeSuperFundCommand(Guid MessageGuid, int[] EmployeeIds, string Usi) : IWorkerCommand;

    public sealed record class SetEmployeeSuperFundOutcome(string Usi, string? FundName, int EmployeesUpdated);
}
