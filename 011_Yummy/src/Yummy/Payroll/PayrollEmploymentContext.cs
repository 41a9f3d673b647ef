using System;

namespace Yummy.Payroll;

/// <summary>
/// Captures the resolved contractor/employer evidence for a payroll report.
/// </summary>
/// <param name="ContractorId">The contractor id.</param>
/// <param name="EmployerId">The resolved employer, or <c>null</c> when none was resolved.</param>
/// <param name="EmploymentStartDate">The resolved employment start date.</param>
/// <param name="EmploymentEndDate">The resolved employment end date, or <c>null</c>.</param>
/// <param name="FirstWorkDate">First work date.</param>
/// <param name="LastWorkDate">Last work date.</param>
/// <param name="PayableWorkDayCount">Payable work day count.</param>
/// <param name="WorkItemCount">Work item count.</param>
/// <param name="Source">The evidence source used for the resolution.</param>
/// <param name="ContractorName">The contractor's name, when known.</param>
public sealed record PayrollEmploymentContext(
    int ContractorId,
    int? EmployerId,
    DateTime? EmploymentStartDate,
    DateTime? EmploymentEndDate,
    DateTime FirstWorkDate,
    DateTime LastWorkDate,
    int PayableWorkDayCount,
    long WorkItemCount,
    PayrollEmploymentResolutionSource Source,
    string? ContractorName = null);
