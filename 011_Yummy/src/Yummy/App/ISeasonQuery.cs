/*
 * Reads records for a season or a date range, with no refresh flag and a non-nullable result.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Yummy.Types;

namespace Yummy.App;

public interface ISeasonQuery<T>
{
	Task<IEnumerable<T>> GetSeasonAsync(YummySeason season);
	Task<IEnumerable<T>> GetDateRangeAsync(DateTime startDate, DateTime endDate);
}
