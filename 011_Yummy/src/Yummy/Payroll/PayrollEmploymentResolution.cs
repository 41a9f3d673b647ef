using System;
using System.Collections.Generic;

namespace Yummy.Payroll;

/// <summary>
/// Result of resolving which employer(s) an employee should be paid through during a pay
/// period.
///
/// The resolution is ready for calculation when the status is
/// <see cref="PayrollEmploymentResolutionStatus.Resolved"/> or
/// <see cref="PayrollEmploymentResolutionStatus.Transfer"/>.
/// </summary>
public sealed record PayrollEmploymentResolution(
    int EmployeeId,
    DateTime PayPeriodStart,
    DateTime PayPeriodEnd,
    PayrollEmploymentResolutionStatus Status,
    IReadOnlyList<PayrollEmploymentContext> Contexts,
    IReadOnlyList<PayrollEmploymentResolutionIssue> Issues)
{
    /// <summary>
    /// Only Ready and ReadyUsingLegacyFallback count as ready, so any other status keeps this resolution out of
    /// calculation even when Contexts is non-empty. Callers should check this flag instead of
    /// comparing Status themselves, so that the set of ready statuses stays defined in one place.
    /// Issues are not consulted here, so a Ready result with entries in Issues still reports
    /// ready.
    /// </summary>
    public bool IsReady => Status is PayrollEmploymentResolutionStatus.Ready or PayrollEmploymentResolutionStatus.ReadyUsingLegacyFallback;
}

/// <summary>Work evidence for one employee on one work date, with the number of work items.</summary>
public sealed record PayrollWorkDayEvidence(int EmployeeId, DateTime WorkDate, long WorkItemCount);

/// <summary>An employee employment period with a contractor and optional employer;
/// an open end means currently employed.</summary>
public sealed record PayrollEmploymentPeriodEvidence(
    int EmployeeId,
    int ContractorId,
    int? EmployerId,
    DateTime StartDate,
    DateTime? EndDate,
    string ContractorName = null);

/// <summary>A legacy employer link for an employee, without period dates.</summary>
public sealed record PayrollLegacyEmploymentEvidence(int EmployeeId, int ContractorId, int? EmployerId, string ContractorName = null);

/// <summary>
/// An employee whose employment resolution is pending, with the data shown for it.
/// </summary>
public sealed record PayrollPendingEmployeeResolution(
    int EmployeeId,
    string EmployeeName,
    decimal? ApproxWage,
    int[] LocationIds,
    PayrollEmploymentResolution EmploymentResolution);
