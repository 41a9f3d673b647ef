/*
 * An immutable row of a MYOB export: one employee's units under a payroll category and job on a
 * date, written out by ReportWork.MyobExportCSV.
 */
using System;

namespace ZensaRix.Work.WorkReports
{
    public class MyobReportItem
    {
        public MyobReportItem(DateTime date, int employeeId, string payrollCategory, double units, string job)
        {
            Date = date;
            EmployeeId = employeeId;
            PayrollCategory = payrollCategory;
            Units = units;
            Job = job;
        }

        public DateTime Date { get; }
        public int EmployeeId { get; }
        public string PayrollCategory { get; }
        public double Units { get; }
        public string Job { get; }

    }
}
