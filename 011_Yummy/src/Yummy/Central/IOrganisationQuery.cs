/*
 * Reads Organisation records all at once, by one code (nullable), or by a set of codes, and
 * summaries for a set of codes.
 */
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Yummy.Central;

public interface IOrganisationQuery
{
	Task<IEnumerable<Organisation>> GetAllAsync();
	Task<Organisation?> GetAsync(string code);
	Task<IEnumerable<Organisation>> GetManyAsync(IEnumerable<string> codes);
	Task<IEnumerable<OrgSumm>> GetSummsAsync(IEnumerable<string> codes);
}
