/*
 * Holds employment alignment counts per scope, plus an optional status message.
 */
namespace Yummy.Employees.Groups;

public sealed record EmploymentAlignmentScopeCountPayload(
    IReadOnlyList<EmploymentAlignmentScopeCount> Counts,
    string? StatusMessage = null);
