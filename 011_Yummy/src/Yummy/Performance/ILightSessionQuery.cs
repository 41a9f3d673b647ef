/*
 * Declares one read of light sessions over a date range, wrapped in a ResultMessage.
 */
using Yummy.Types;

namespace Yummy.Performance;

public interface ILightSessionQuery
{
    Task<ResultMessage<IEnumerable<LightSession>>> GetSessionsAsync(DateTime startDate, DateTime endDate);
}
