/*
 * Declares one call that returns estimated wages for a week as string-decimal pairs.
 */
using Yummy.Types;

namespace Yummy.Payroll
{
    public interface IWageQuery
    {
        Task<IEnumerable<Tuple<string, decimal>>> GetEstimatedWagesAsync(YummyWeek week);
    }
}
