/*
 * Pairs the matched employee options with a status message that defaults to null when omitted.
 */
namespace Yummy.Employees.Employment;

public sealed record EmploymentWorkspaceEmployeeSearchPayload(
    IReadOnlyList<EmploymentWorkspaceEmployeeOption> Employees,
    string StatusMessage = null);
