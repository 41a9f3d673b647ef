/*
 * Immutable record for one employee choice, where the worker id and last-worked date may be null.
 */
namespace Yummy.Employees.Employment;

public sealed record EmploymentWorkspaceEmployeeOption(
    int EmployeeId,
    long? WorkerId,
    string DisplayName,
    string EmployerName,
    DateTime? LastWorked,
    bool IsActive);
