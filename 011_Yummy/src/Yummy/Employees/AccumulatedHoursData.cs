using System;
using System.Text.Json;

namespace Yummy.Employees;

/// <summary>
/// Represents the result of an accumulated hours calculation
/// </summary>
public record AccumulatedHoursRecord(
    int EmployeeId,
    string EmployeeName,
    string Employer,
    DateTime StartDate,
    DateTime LastWorked,
    DateTime FirstPayPeriod,
    int DaysEmployed,
    int CurrentAccumulatedDays,
    DateTime CurrentWindowStart,
    DateTime AsOfDate,
    decimal ToilHoursAccrued,
    decimal AccumulatedHours,
    decimal AccumulatedHours2_Payslips,
    decimal PeriodProgress,
    decimal TrackingFactor
);

/// <summary>
/// Represents an employee's work hours broken down by week with different work types
/// </summary>
public record EmployeeWeeklyHoursRecord(
    int EmployeeId,
    string EmployeeName,
    string EmployerName,
    DateTime WeekStarting,
    decimal HoursWorked,
    decimal HourlyWorkHours,
    decimal PieceworkHours,
    decimal OvertimeHours
);
