/*
 * Holds an employee's visa expiry along with start and last-worked dates, and derives the whole
 * days left on the visa.
 */
using System;

namespace Yummy.Employees;

public class WorkerVisaInfo
{
    public int EmployeeId { get; private set; }
    public DateTime? StartDate { get; private set; }
    public DateTime? LastWorked { get; private set; }

    public DateTime? VisaExpiry { get; private set; }

    public WorkerVisaInfo(int employeeId, DateTime? startDate, DateTime? lastWorked, DateTime? visaExpiry)
    {
        this.EmployeeId = employeeId;
        this.StartDate = startDate;
        this.LastWorked = lastWorked;
        this.VisaExpiry = visaExpiry;
    }

    public int? DaysToExpiry
    {
        get
        {
            if (!this.VisaExpiry.HasValue)
            {
                return null;
            }

            // Counts from the last worked day, or from today when none is recorded. The cast
            // truncates toward zero, so 10.5 days gives 10, and an expiry two days before the mark
            // gives -2.
            var mark = this.LastWorked ?? DateTime.Today;
            var d = this.VisaExpiry.Value - mark;
            return (int)d.TotalDays;
        }
    }
}
