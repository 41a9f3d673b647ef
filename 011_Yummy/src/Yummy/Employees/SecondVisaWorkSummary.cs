/*
 * Holds an employee's days worked between a start and an end date; all four values are set only by
 * the constructor and are read-only to other classes.
 */
using System;

namespace Yummy.Employees
{
    public class SecondVisaWorkSummary
    {
        public DateTime StartDate { get; private set; }

        public DateTime EndDate { get; private set; }

        public int DaysWorked { get; private set; }

        public int EmployeeId { get; private set; }

        public SecondVisaWorkSummary(DateTime startDate, DateTime endDate, int daysWorked, int employeeId)
        {
            this.StartDate = startDate;
            this.EndDate = endDate;
            this.DaysWorked = daysWorked;
            this.EmployeeId = employeeId;
        }
    }
}
