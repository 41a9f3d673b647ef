/*
 * Declares three pay item reads over a date range. Each takes an optional contractorId that
 * defaults to null.
 */
namespace Yummy.Payroll;

public interface IPayItemQuery
{
    Task<IEnumerable<PayItem>> GetPayItemsAsync(DateTime startDate, DateTime endDate, int? contractorId = null);
    
    Task<IEnumerable<PayItemFlat>> GetPayItemFlatsAsync(DateTime startDate, DateTime endDate, int? contractorId = null);

    Task<IEnumerable<PayItemFlat>> GetCostsAsync(DateTime startDate, DateTime endDate, int? contractorId = null);
}
