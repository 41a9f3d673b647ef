/*
 * Carries one employer's payroll figures for a report: payslip and employee counts plus wage,
 * withholding, super and child support amounts, with no logic of its own.
 */
namespace Yummy.Payroll.Reporting;

/// <summary>
/// Positional record, so two instances with equal figures compare equal.
/// </summary>
public sealed record PayrollEmployerTotals(
	int EmployerId,
    string EmployerName,
    string EmployerAbn,
    int PayslipCount,
    int EmployeeCount,
    decimal GrossWages,
    decimal EligibleAllowances,
    decimal SalarySacrifice,
    decimal W1CompatibleGross,
    decimal W2Paygw,
    decimal NetPay,
    decimal SuperGuarantee,
    decimal EmployerSuper,
    decimal SuperPayable,
    decimal ChildSupportDeduction,
    decimal ChildSupportGarnishee);
