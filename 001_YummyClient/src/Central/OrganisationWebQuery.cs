/*
 * Queries organisation records from the API under the organisation path: all of them, summaries or
 * full records for a list of codes, or a single code. Each method turns a failed result into an
 * empty list, or into null for the single lookup, so callers never see the failure message.
 */
using System.Collections.Generic;
using System.Linq;
using Yummy.Types;

namespace Yummy.Client.Central
{
    public class OrganisationWebQuery : Yummy.Central.IOrganisationQuery
    {
        readonly YummyWebApiClient apiClient;
        readonly string path = "organisation";

        public OrganisationWebQuery(YummyWebApiClient centralApiClient)
        {
            this.apiClient = centralApiClient;
        }

        public async Task<IEnumerable<Yummy.Central.Organisation>> GetAllAsync()
        {
            var result = await apiClient.GetResultMessageAsync<IEnumerable<Yummy.Central.Organisation>>(path + "/");
            if (result.Success)
                return result.Result;
            else
                return new List<Yummy.Central.Organisation>();
        }

        public async Task<IEnumerable<Yummy.Central.OrgSumm>> GetSummsAsync(IEnumerable<string?> codes)
        {
            // Codes are joined with commas into the path, so codes A and B request
            // organisation/summs/A,B. A null code becomes an empty entry between commas, and an
            // empty list leaves the segment empty.
            var result = await apiClient.GetResultMessageAsync<IEnumerable<Yummy.Central.OrgSumm>>(path + "/summs/" + string.Join(",", codes));
            if (result.Success)
                return result.Result;
            else
                return new List<Yummy.Central.OrgSumm>();
        }
        public async Task<IEnumerable<Yummy.Central.Organisation>> GetManyAsync(IEnumerable<string> codes)
        {
            var result = await apiClient.GetResultMessageAsync<IEnumerable<Yummy.Central.Organisation>>(path + "/many/" + string.Join(",", codes));
            if (result.Success)
                return result.Result;
            else
                return new List<Yummy.Central.Organisation>();
        }

        /// <summary>
        /// FieldAppUpdateService treats a null return here as having no version information and
        /// leaves its target version unchanged.
        /// </summary>
        public async Task<Yummy.Central.Organisation> GetAsync(string code)
        {
            var result = await apiClient.GetResultMessageAsync<Yummy.Central.Organisation>(path + "/" + code);
            if (result.Success)
                return result.Result;
            else
                return null;
        }
    }
}
