/*
 * Carries one employee's current contractor and employer state, plus work-day activity, for bulk
 * employment candidate listings.
 */
namespace Yummy.Employees.Employment;

/// <summary>
/// Any nullable field may be absent, but SuggestedSourceEmploymentStartDate, EmployeeCreatedDate
/// and WorkDayCount always hold values.
/// </summary>
public sealed record EmploymentBulkCandidate(
    int EmployeeId,
    long? WorkerId,
    string DisplayName,
    int? CurrentContractorId,
    string? CurrentContractorName,
    int? CurrentEmployerId,
    DateTime? CurrentEmploymentStartDate,
    bool MissingEmploymentRecord,
    DateTime SuggestedSourceEmploymentStartDate,
    DateTime EmployeeCreatedDate,
    DateTime? FirstWorked,
    DateTime? FirstWorkedInPeriod,
    DateTime? LastWorkedInPeriod,
    int WorkDayCount);
