/*
 * Flat pending-pay row with a single location id and a period start date instead of a week.
 */
using System;

namespace Yummy.Payroll;

public record EmployeePayPendingLocationDto(DateTime PeriodStart, int EmployeeId, string EmployeeName,
    decimal? ApproxWage,
    int ContractorId, string ContractorName, int LocationId);
