/*
 * A client for the worker endpoints under "worker/", serving the worker query, intake query and
 * employer-org link writer interfaces. String lookups go in the query string through
 * WebUtility.UrlEncode, while id lists are sent as a POST body. Every method returns the ApiClient
 * Result unchanged.
 */
using System.Net;
using Talredex.Worker;

namespace Talredex.Client;

public class WorkerWebQuery : 
    IWorkerQuery, 
    IWorkerIntakeQuery,
    IEmployerOrgLinkWriter
{    
    private readonly ApiClient apiClient;
    
    private const string path = "worker/";

    public WorkerWebQuery(ApiClient apiClient)
    {
        this.apiClient = apiClient;
    }
    
    /// <summary>
    /// All three parameters are always sent, even when empty, so a blank passport gives
    /// "passportNumber=&amp;tfn=..".
    /// </summary>
    public async Task<Result<WorkerIdentityInfo>> GetIdentityAsync(string email, string passportNumber, string tfn)
    {     
        var apiPath = $"{path}identity?email={WebUtility.UrlEncode(email)}&passportNumber={WebUtility.UrlEncode(passportNumber)}&tfn={WebUtility.UrlEncode(tfn)}";
        return await apiClient.GetResultAsync<WorkerIdentityInfo>(apiPath);
    }

    public async Task<Result<WorkerIdentityInfo>> GetIdentityAsync(long id)
    {
        var apiPath = $"{path}identity/by-id/{id}";
        return await apiClient.GetResultAsync<WorkerIdentityInfo>(apiPath);
    }
    
    public async Task<Result<bool>> IsThisMeAsync(string email, string firstName, string lastName, DateTime? dob, string tfn, string passportNumber, string driversLicence)
    {     
        // The "o" format keeps fractional seconds and the Z or offset, whose colons and plus sign
        // UrlEncode escapes. A null dob sends an empty dob parameter.
        var apiPath = $"{path}is_this_me" +
                      $"?email={WebUtility.UrlEncode(email)}&firstName={WebUtility.UrlEncode(firstName)}&lastName={WebUtility.UrlEncode(lastName)}&dob={(dob.HasValue ? WebUtility.UrlEncode(dob.Value.ToString("o")) : "")}&tfn={WebUtility.UrlEncode(tfn)}&passportNumber={WebUtility.UrlEncode(passportNumber)}&driversLicence={WebUtility.UrlEncode(driversLicence)}";
        
        return await apiClient.GetResultAsync<bool>(apiPath);
    }
    
    public async Task<Result<IEnumerable<Employer>>> GetAllEmployers()
    {     
        var apiPath = $"{path}employers";
        return await apiClient.GetResultAsync<IEnumerable<Employer>>(apiPath);
    }
    
    /// <summary>
    /// The ids go in the POST body rather than the URL, so a long id list does not lengthen the
    /// path.
    /// </summary>
    public async Task<Result<IEnumerable<Employer>>> GetEmployers(int[] employerIds)
    {     
        var apiPath = $"{path}employers/by-ids";
        return await apiClient.PostAsync<int[], IEnumerable<Employer>>(apiPath, employerIds);
    }
    
    public async Task<Result<IEnumerable<EmployerOrgLink>>> GetEmployerOrgsAsync(int[] employerIds)
    {     
        var apiPath = $"{path}employer_org_links";
        return await apiClient.PostAsync<int[], IEnumerable<EmployerOrgLink>>(apiPath, employerIds);
    }

    public async Task<Result> UpdateDatesAsync(UpdateEmployerOrgLinkDatesCommand command)
    {
        var apiPath = $"{path}employer_org_links/dates";
        // Posts the command and gets back only success or failure, with no payload.
        return await apiClient.PostExpectResult(apiPath, command);
    }
    
    public async Task<Result<WorkerEmploymentRecord>> FindCurrentEmployment(long workerId, int employerId)
    {     
        var apiPath = $"{path}employment/current/{workerId}/{employerId}";
        return await apiClient.GetResultAsync<WorkerEmploymentRecord>(apiPath);
    }

    /// <summary>
    /// The two overloads hit different endpoints: one by org code with int employee ids, the other
    /// by employer id with long worker ids. In both, the key goes in the query string and the ids
    /// in the body.
    /// </summary>
    public async Task<Result<IEnumerable<OrgWorkerLink>>> GetWorkerPlacements(string orgCode, int[] employeeIds)
    {     
        var apiPath = $"{path}placements/by-org?orgCode={WebUtility.UrlEncode(orgCode)}";
        return await apiClient.PostAsync<int[], IEnumerable<OrgWorkerLink>>(apiPath, employeeIds);
    }

    public async Task<Result<IEnumerable<OrgWorkerLink>>> GetWorkerPlacements(int employerId, long[] workerIds)
    {     
        var apiPath = $"{path}placements/by-employer?employerId={employerId}";
        return await apiClient.PostAsync<long[], IEnumerable<OrgWorkerLink>>(apiPath, workerIds);
    }

    /// <summary>
    /// The home identity goes in the path, and host filters are added only when given: ("ab", 7,
    /// "cd", null) builds "worker/intake/readiness/ab/7?hostOrgCode=cd".
    /// </summary>
    public async Task<Result<WorkerIntakeReadiness>> GetReadinessAsync(
        string homeOrgCode,
        int homeEmployeeId,
        string? hostOrgCode = null,
        int? hostContractorId = null)
    {
        var query = new List<string>();

        if (!string.IsNullOrWhiteSpace(hostOrgCode))
        {
            query.Add($"hostOrgCode={WebUtility.UrlEncode(hostOrgCode)}");
        }

        if (hostContractorId is { } contractorId)
        {
            query.Add($"hostContractorId={contractorId}");
        }

        // homeOrgCode is encoded with WebUtility.UrlEncode, which turns a space into "+" rather
        // than "%20" even inside a path segment.
        var apiPath = $"{path}intake/readiness/{WebUtility.UrlEncode(homeOrgCode)}/{homeEmployeeId}";
        if (query.Count > 0)
        {
            apiPath += "?" + string.Join("&", query);
        }

        return await apiClient.GetResultAsync<WorkerIntakeReadiness>(apiPath);
    }
}
