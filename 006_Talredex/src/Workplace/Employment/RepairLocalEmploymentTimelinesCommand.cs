/*
 * Queued command record carrying a message GUID and per-employee repair items, under two declared
 * command permissions.
 */
using System;
using Talredex.Security;

namespace Talredex.Workplace.Employment;

[CommandPermission("people.modify", false)]
[CommandPermission("people.payroll", false)]
public sealed record RepairLocalEmploymentTimelinesCommand(
    Guid MessageGuid,
    LocalEmploymentRepairItem[] Employees) : IQueuedCommand;
