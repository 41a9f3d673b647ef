/*
 * A payroll-permission command that applies a default super fund to employees, plus its result
 * record.
 */
using Talredex.Security;

namespace Talredex.Workplace;

[CommandPermission("people.payroll", false)]
public record ApplyDefaultSuperFundCommand(Guid MessageGuid, int[] EmployeeIds) : IWorkerCommand;

public record ApplyDefaultSuperFundOutcome(int EmployeesUpdated, int[] EmployeesWithoutDefault);
