/*
 * Returns location contractor costs between a start and an end date.
 */
namespace Yummy.Financial;

using System;
using System.Collections.Generic;
using System.Threading.Tasks;

public interface ILocationContractorCostQuery
{
	Task<IEnumerable<LocationContractorCost>> GetCostAsync(DateTime startDate, DateTime endDate);
}
