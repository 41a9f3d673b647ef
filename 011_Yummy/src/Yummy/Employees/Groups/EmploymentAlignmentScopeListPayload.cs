/*
 * Holds the employment alignment scopes a user can choose from, plus an optional status message.
 */
namespace Yummy.Employees.Groups;

public sealed record EmploymentAlignmentScopeListPayload(
    IReadOnlyList<EmploymentAlignmentScopeOption> Scopes,
    string? StatusMessage = null);
