/*
 * Declares organisation lookups: summaries for all or selected codes come back plainly, while full
 * organisations for one or many codes come wrapped in Result.
 */
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Talredex.Central
{
    public interface IOrganisationQuery
    {
        Task<IEnumerable<OrgSumm>> GetAllAsync();
        Task<IEnumerable<OrgSumm>> GetSummsAsync(IEnumerable<string> orgCodes);
        Task<Result<TalredexOrganisation>> GetAsync(string orgCode);
        Task<Result<IEnumerable<TalredexOrganisation>>> GetManyAsync(IEnumerable<string> orgCodes);
    }
}
