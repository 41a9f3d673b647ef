/*
 * Declares the queued command records for placing a batch of employees under a target contractor
 * from a start date, and for terminating a batch of employees; the placement command carries both
 * the people.modify and people.payroll permission attributes.
 */
using System;
using Microsoft.Extensions.Logging;
using Talredex.Security;

namespace Talredex.Workplace.Employment;

// --- BeginEmployeesUnderContractor --------
[CommandPermission("people.modify")]
[CommandPermission("people.payroll")]
public sealed record BeginEmployeesUnderContractorCommand(
    Guid MessageGuid,
    int TargetContractorId,
    int? ExpectedTargetEmployerId,
    DateTime StartDate,
    BeginEmployeeUnderContractorItem[] Employees) : IQueuedCommand;

/// <summary>
/// One employee in a placement batch, with its own MutationId, an optional expected source
/// contractor ID and the pay setup to start with.
/// </summary>
public sealed record BeginEmployeeUnderContractorItem(
    Guid MutationId,
    int EmployeeId,
    string DisplayName,
    int? ExpectedSourceContractorId,
    EmploymentPaySetup InitialPaySetup);

// --- TerminateEmployees --------------
[CommandPermission("people.modify")]
public sealed record TerminateEmployeesCommand(
    Guid MessageGuid,
    TerminateEmployeeItem[] Employees) : IQueuedCommand;
