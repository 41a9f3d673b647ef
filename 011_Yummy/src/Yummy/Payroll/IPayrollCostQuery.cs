/*
 * Declares payroll cost reads over a date range, one per pay period and one per day.
 */
namespace Yummy.Payroll;

public interface IPayrollCostQuery
{
    Task<IEnumerable<PayrollCosts>> GetPayPeriodsAsync(DateTime startDate, DateTime endDate);
    
    Task<IEnumerable<PayrollCosts>> GetDailyAsync(DateTime startDate, DateTime endDate);
}
