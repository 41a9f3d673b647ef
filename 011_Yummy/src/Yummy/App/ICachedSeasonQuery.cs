/*
 * Reads records by season or by date range, taking a refresh flag and allowing a null result.
 */
using Yummy.Types;

namespace Yummy.App;

public interface ICachedSeasonQuery<T>
{
	Task<IEnumerable<T>?> GetSeasonAsync(YummySeason season, bool refresh);
	Task<IEnumerable<T>?> GetDateRangeAsync(DateTime startDate, DateTime endDate, bool refresh);
}
