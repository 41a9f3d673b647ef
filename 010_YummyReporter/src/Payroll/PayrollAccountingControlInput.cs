/*
 * Holds the start date, end date and read-only payslip list given to payroll accounting control.
 */
using System;
using System.Collections.Generic;
using Talredex;
using Punfai.Report;
using Yummy.Payroll;
using Yummy.Types;

namespace Yummy.Reporter.Payroll;

internal sealed record PayrollAccountingControlInput(DateTime StartDate, DateTime EndDate, IReadOnlyList<PayslipDisplayViewModel> Payslips);
