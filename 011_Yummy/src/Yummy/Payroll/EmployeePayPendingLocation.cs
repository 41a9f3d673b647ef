/*
 * Holds an employee's pending pay for one payroll week, with contractor, several location ids and
 * an employment status that decides whether pay can be generated.
 */
using Yummy.Types;

namespace Yummy.Payroll;

public record EmployeePayPendingLocation(
    YummyWeek PayrollWeek,
    int EmployeeId,
    string EmployeeName,
    decimal? ApproxWage,
    int ContractorId,
    string ContractorName,
    int[] LocationIds,
    PayrollEmploymentResolutionStatus EmploymentStatus = PayrollEmploymentResolutionStatus.Ready,
    string? EmploymentMessage = null)
{
    /// <summary>
    /// Uses the enum's numeric order, so any status valued from Ready through
    /// ReadyUsingLegacyFallback, inclusive, permits generation.
    /// </summary>
    public bool CanGenerate => EmploymentStatus is >= PayrollEmploymentResolutionStatus.Ready and <= PayrollEmploymentResolutionStatus.ReadyUsingLegacyFallback;
}
