/*
 * One employee's employment repair: an action with its expected contractor, start and optional
 * target dates.
 */
namespace Talredex.Workplace.Employment;

public sealed record LocalEmploymentRepairItem(
    Guid MutationId,
    int EmployeeId,
    string DisplayName,
    LocalEmploymentRepairAction Action,
    int ExpectedContractorId,
    DateTime ExpectedStartDate,
    DateTime? ExpectedTargetDate,
    DateTime AsOfDate);
