/*
 * Input pairing an end date with the payslip view models for pay statistics.
 */
using System;
using System.Collections.Generic;
using Yummy.Payroll;
namespace Yummy.Reporter.Payroll;
internal sealed record EmployeePayStatsInput(
    DateTime EndDate,
    IReadOnlyList<PayslipDisplayViewModel> Payslips
);
