/*
 * Reads contractors by id (nullable), all at once, paid for a YummyYear or YummyWeek, working in a
 * week, or the primary company.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Yummy.Types;

namespace Yummy.Contractors;

public interface IContractorQuery
{
	Task<Contractor?> GetAsync(int id);
	Task<IEnumerable<Contractor>> GetAllAsync();
	Task<IEnumerable<Contractor>> GetPaidAsync(YummyYear finYearEnd);
	Task<IEnumerable<Contractor>> GetPaidAsync(YummyWeek week);
	Task<IEnumerable<Contractor>> GetWorkingAsync(YummyWeek week);
	Task<Contractor?> GetPrimaryCompanyAsync();
}
