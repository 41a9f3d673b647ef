/*
 * Names one employer and carries its payslip and employee counts into the period totals.
 */
namespace Yummy.Payroll.Reporting;

public sealed record PayrollEmployerIdentity(
    int EmployerId, string EmployerName, string EmployerAbn, int PayslipCount, int EmployeeCount);
