using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Telvovo.Types;

namespace Telvovo.App;

/// <summary>
/// Records for a season or a date range, without caching.
/// </summary>
public interface ISeasonQuery<T>
{
	Task<IEnumerable<T>> GetSeasonAsync(TelvovoSeason season);
	Task<IEnumerable<T>> GetDateRangeAsync(DateTime startDate, DateTime endDate);
}
