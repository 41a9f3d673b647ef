using System;
using Microsoft.Extensions.Logging;
using Talredex.Security;

namespace Talredex.Workplace;

/// <summary>
/// Callers need the people.payroll permission to send this bulk command; each update gets its own
/// result row.
/// </summary>
[CommandPermission("people.payroll")]
public record SetPayrollProfileFieldsCommand(
    Guid MessageGuid,
    PayrollProfileFieldUpdate[] Updates) : IWorkerCommand;

/// <summary>One employee slice of a bulk profile update. <c>HasAnyField</c> is
/// false when every text field is blank and no date of birth is given.</summary>
public record PayrollProfileFieldUpdate(
    int EmployeeId,
    string? Tfn = null,
    string? Email = null,
    DateTime? DateOfBirth = null,
    string? SuperMemberNumber = null)
{
    /// <summary>
    /// Whitespace-only text counts as absent, so an update with only blank strings and no date
    /// reports false.
    /// </summary>
    public bool HasAnyField =>
        !string.IsNullOrWhiteSpace(Tfn) || !string.IsNullOrWhiteSpace(Email) || DateOfBirth.HasValue || !string.IsNullOrWhiteSpace(SuperMemberNumber);
}

/// <summary>
/// Error carries the reason for one employee when Success is false, so one bad row doesn't hide the
/// others.
/// </summary>
public record PayrollProfileFieldOutcome(int EmployeeId, bool Success, string? Error = null);

public record SetPayrollProfileFieldsOutcome(PayrollProfileFieldOutcome[] Rows);
