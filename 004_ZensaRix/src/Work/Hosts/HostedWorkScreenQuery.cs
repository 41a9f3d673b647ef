/*
 * Builds the employer list, host list and session candidates for hosted work, each limited to the
 * current user's employer IDs from the farm app settings. GetHomeEmployers keeps employers homed
 * in this farm's org that have a link to some other org effective today. GetHosts lists those
 * other orgs for one employer with readable names. GetSessionCandidates sends the filtered
 * employer IDs to a session query built for the chosen host org. Failed worker-query results are
 * passed on as failed results.
 */
using Talredex;
using Talredex.Work;
using Talredex.Worker;
using Talredex.Workplace;
using System.Linq;
using Yummy.App;
using Yummy.Central;

namespace ZensaRix.Work.Hosts;

public class HostedWorkScreenQuery(
IOrganisationQuery organisationQuery,
IWorkerQuery workerQuery,
IWorkplaceQueryFactory workplaceQueryFactory,
FarmAppSettings farmApp
) : IHostedWorkScreenQuery
{
    public async Task<Result<IEnumerable<HostedWorkEmployerOption>>> GetHomeEmployers()
    {
        var employerIds = GetAccessibleEmployerIds();
        // With no accessible employers the queries are skipped and an empty successful result is
        // returned.
        if (employerIds.Length == 0) return Result.Succeed<IEnumerable<HostedWorkEmployerOption>>([], "ok");

        var employersResult = await workerQuery.GetEmployers(employerIds);
        if (employersResult.FailedOrNull) return Result.Fail<IEnumerable<HostedWorkEmployerOption>>(employersResult.Message);

        var orgLinkResult = await workerQuery.GetEmployerOrgsAsync(employerIds);
        if (orgLinkResult.FailedOrNull) return Result.Fail<IEnumerable<HostedWorkEmployerOption>>(orgLinkResult.Message);

        var today = DateTime.Today;
        // Collects employer IDs that have a link effective today to an org other than this farm's,
        // dropping non-positive IDs. Example: links (5, this farm) and (5, another org) make
        // employer 5 eligible through the second link.
        var hostEnabledEmployerIds = orgLinkResult.Value
        .Where(a => a.EmployerId > 0 && !string.Equals(a.OrgCode, farmApp.Org.Code, StringComparison.OrdinalIgnoreCase))
        .Where(a => a.IsEffectiveOn(today))
        .Select(a => a.EmployerId)
        .Distinct()
        .ToHashSet();

        // Only employers whose home database code matches this farm's org code, ignoring case, are
        // offered, sorted by short code and then by name.
        var employers = employersResult.Value
        .Where(a => hostEnabledEmployerIds.Contains(a.EmployerId))
        .Where(a => string.Equals(a.HomeDb, farmApp.Org.Code, StringComparison.OrdinalIgnoreCase))
        .OrderBy(a => a.ShortCode)
        .ThenBy(a => a.Name)
        .Select(a => new HostedWorkEmployerOption(a.EmployerId, a.ShortCode, a.Name, a.HomeDb))
        .ToList();

        return Result.Succeed<IEnumerable<HostedWorkEmployerOption>>(employers, "ok");
    }

    public async Task<Result<IEnumerable<HostedWorkHostOption>>> GetHosts(int employerId)
    {
        // Employers outside the user's list are rejected before any query runs.
        if (!GetAccessibleEmployerIds().Contains(employerId))
        {
            return Result.Fail<IEnumerable<HostedWorkHostOption>>($"Employer {employerId} is not available for this user.");
        }

        var orgLinkResult = await workerQuery.GetEmployerOrgsAsync([employerId]);
        if (orgLinkResult.FailedOrNull) return Result.Fail<IEnumerable<HostedWorkHostOption>>(orgLinkResult.Message);

        var today = DateTime.Today;
        // Host codes are deduplicated ignoring case, keeping the first spelling seen, and then
        // sorted.
        var activeHostCodes = orgLinkResult.Value
        .Where(a => !string.Equals(a.OrgCode, farmApp.Org.Code, StringComparison.OrdinalIgnoreCase))
        .Where(a => a.IsEffectiveOn(today))
        .Select(a => a.OrgCode)
        .Distinct(StringComparer.OrdinalIgnoreCase)
        .OrderBy(a => a)
        .ToList();

        // The summary lookup ignores case; ToDictionary throws if two summaries share a code that
        // differs only in case.
        var orgSummaries = (await organisationQuery.GetSummsAsync(activeHostCodes))
        .ToDictionary(a => a.Code, StringComparer.OrdinalIgnoreCase);

        var hosts = activeHostCodes.Select(orgCode =>
        {
            orgSummaries.TryGetValue(orgCode, out var summary);
            // Example: summary name "North Farm" for code "NF" gives "North Farm (NF)"; a missing
            // summary or a blank name falls back to the bare code.
            var displayName = summary is null || string.IsNullOrWhiteSpace(summary.Name)
            ? orgCode
            : $"{summary.Name} ({orgCode})";
            return new HostedWorkHostOption(orgCode, displayName);
        }).ToList();

        return Result.Succeed<IEnumerable<HostedWorkHostOption>>(hosts, "ok");
    }

    public async Task<Result<IEnumerable<HostedWorkSessionCandidate>>> GetSessionCandidates(
    string hostCode,
    DateTime startDate,
    DateTime endDate,
    int[]? employerIds = null)
    {
        // Only employers in the user's own list are queried; a null employer list means all of them.
        var accessibleIds = GetAccessibleEmployerIds();
        var allowedEmployerIds = employerIds is null
        ? accessibleIds
        : employerIds.Where(id => accessibleIds.Contains(id)).Distinct().ToArray();
        // An empty or fully filtered employer list returns no candidates without looking up the
        // organisation.
        if (allowedEmployerIds.Length == 0) return Result.Succeed<IEnumerable<HostedWorkSessionCandidate>>([], "ok");

        // A blank host code falls back to this farm's own org.
        var activeHostCode = string.IsNullOrWhiteSpace(hostCode) ? farmApp.Org.Code : hostCode;
        var organisation = await organisationQuery.GetAsync(activeHostCode);
        if (organisation is null)
        {
            return Result.Fail<IEnumerable<HostedWorkSessionCandidate>>($"Organisation {activeHostCode} not found.");
        }

        var sessionQuery = workplaceQueryFactory.CreateContractorSessionQuery(organisation.ToTalredexOrg());
        // Candidates are always requested for this farm's code, whichever host is queried, and only
        // for the user's accessible employers.
        return await sessionQuery.GetImportCandidatesAsync(farmApp.Org.Code, startDate, endDate, allowedEmployerIds);
    }

    private int[] GetAccessibleEmployerIds()
    {
        // Serves as the access filter for all three public queries.
        return farmApp.AppInfo.User.GetEmployerIds();
    }
}
