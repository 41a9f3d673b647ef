/*
 * Lists all locations, or the ints marked active between two dates.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Yummy.List;

public interface ILocationQuery
{
	Task<IEnumerable<Location>> GetAllAsync();
	Task<IEnumerable<int>> GetActiveAsync(DateTime startDate, DateTime endDate);

}
