/*
 * Reads organisation data from the central organisations endpoint. The summary lists turn any
 * failure into an empty sequence, while the full-organisation calls return the Result so that
 * callers can see failures. Multi-code requests share ToCsvPathSegment to pack the codes into a
 * single path segment.
 */
using Talredex.Central;

namespace Talredex.Client;

public class OrganisationWebQuery : IOrganisationQuery
{
    private const string Path = "central/organisations";

    private readonly ApiClient apiClient;

    public OrganisationWebQuery(ApiClient apiClient)
    {
        this.apiClient = apiClient;
    }

    /// <summary>
    /// A failed or valueless result gives an empty array, so callers cannot tell "no organisations"
    /// from a failed request.
    /// </summary>
    public async Task<IEnumerable<OrgSumm>> GetAllAsync()
    {
        var result = await apiClient.GetResultAsync<IEnumerable<OrgSumm>>(Path);
        return result.SuccessWithValue ? result.Value : Array.Empty<OrgSumm>();
    }

    public async Task<IEnumerable<OrgSumm>> GetSummsAsync(IEnumerable<string> orgCodes)
    {
        var result = await apiClient.GetResultAsync<IEnumerable<OrgSumm>>(
            $"{Path}/summs/{ToCsvPathSegment(orgCodes)}");
        return result.SuccessWithValue ? result.Value : Array.Empty<OrgSumm>();
    }

    public Task<Result<TalredexOrganisation>> GetAsync(string orgCode)
    {
        return apiClient.GetResultAsync<TalredexOrganisation>($"{Path}/{orgCode}");
    }

    public Task<Result<IEnumerable<TalredexOrganisation>>> GetManyAsync(IEnumerable<string> orgCodes)
    {
        return apiClient.GetResultAsync<IEnumerable<TalredexOrganisation>>(
            $"{Path}/many/{ToCsvPathSegment(orgCodes)}");
    }

    /// <summary>
    /// Blank codes are dropped, and the rest are trimmed, escaped and de-duplicated ignoring case:
    /// [" ab ", "AB", "", "c d"] becomes "ab,c%20d". An empty or all-blank list gives an empty
    /// segment, so the URL ends in a slash.
    /// </summary>
    private static string ToCsvPathSegment(IEnumerable<string> orgCodes)
    {
        return string.Join(",", orgCodes
            .Where(a => !string.IsNullOrWhiteSpace(a))
            .Select(a => Uri.EscapeDataString(a.Trim()))
            .Distinct(StringComparer.OrdinalIgnoreCase));
    }
}
