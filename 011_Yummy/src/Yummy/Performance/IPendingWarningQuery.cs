/*
 * Declares pending warning reads in three overloads: for a day, for a week, or with no argument.
 */
using Yummy.Types;

namespace Yummy.Performance;

public interface IPendingWarningQuery
{
    Task<IEnumerable<Warning>> GetPendingWarningsAsync(DateTime day);
    
    Task<IEnumerable<Warning>> GetPendingWarningsAsync(YummyWeek week);
    
    Task<IEnumerable<Warning>> GetPendingWarningsAsync();
}
