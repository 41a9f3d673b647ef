/*
 * Fetches contractor session summaries and import candidates for one organisation. It builds GET
 * paths from the organisation's code, a date range and an optional employer filter, then reads a
 * Result-wrapped list through ApiClient. Both constructor arguments are required and are checked
 * for null up front.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Talredex.Central;
using Talredex.Work;
using Talredex.Workplace;

namespace Talredex.Client.Work;

public class HostedWorkWebQuery : IHostedWorkQuery, IContractorSessionQuery
{
    private readonly ApiClient apiClient;
    private readonly IOrganisation organisation;

    public HostedWorkWebQuery(ApiClient apiClient, IOrganisation organisation)
    {
        this.apiClient = apiClient ?? throw new ArgumentNullException(nameof(apiClient));
        this.organisation = organisation ?? throw new ArgumentNullException(nameof(organisation));
    }

    public System.Threading.Tasks.Task<Talredex.Result<System.Collections.Generic.IEnumerable<Talredex.Work.ContractorSessionSummary>>> GetSessionSummaries(System.DateTime startDate, System.DateTime endDate, int[] employerIds = null)
    {
        // Dates are formatted yyyy-MM-dd, so any time of day is dropped. Employer ids are added as
        // one comma-joined query value only when the array is non-empty: {3, 7} gives
        // "?employerIds=3,7", while null or empty sends no filter.
        var path = $"workplace/{organisation.Code}/contractorsessions/{startDate:yyyy-MM-dd}/{endDate:yyyy-MM-dd}";
        if (employerIds != null && employerIds.Length > 0)
            path += "?employerIds=" + string.Join(",", employerIds);

        return apiClient.GetResultAsync<IEnumerable<ContractorSessionSummary>>(path);
    }

    public System.Threading.Tasks.Task<Talredex.Result<System.Collections.Generic.IEnumerable<Talredex.Work.HostedWorkSessionCandidate>>> GetImportCandidatesAsync(string homeOrgCode, System.DateTime startDate, System.DateTime endDate, int[] employerIds = null)
    {
        // homeOrgCode goes into the path as given, after the organisation code and before the date
        // range; the employer filter works as in GetSessionSummaries.
        var path = $"workplace/{organisation.Code}/importcandidates/{homeOrgCode}/{startDate:yyyy-MM-dd}/{endDate:yyyy-MM-dd}";
        if (employerIds != null && employerIds.Length > 0)
            path += "?employerIds=" + string.Join(",", employerIds);

        return apiClient.GetResultAsync<IEnumerable<HostedWorkSessionCandidate>>(path);
    }
}
