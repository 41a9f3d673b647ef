/*
 * Declares one call that loads business payroll reports for a date range.
 */
namespace Yummy.Payroll;

public interface IPayrollReportQuery
{
    Task<IEnumerable<IBusinessPayrollReport>> GetReportsAsync(DateTime startDate, DateTime endDate);
}
