/*
 * Answers organisation queries from the single organisation held in host state, returning already
 * completed tasks without any remote lookup. Each method reads the current organisation, matches
 * requested codes against it case-insensitively, and converts it on a match. When nothing matches,
 * GetAsync returns a failure, while the two batch methods return empty sequences. GetManyAsync
 * wraps its empty sequence in a successful result.
 */
using Talredex;
using Talredex.Central;

namespace ZensaRix.Blazor;

/// <summary>
/// Reports the single organisation already open in this host.
/// </summary>
public sealed class FmsCurrentOrganisationQuery : IOrganisationQuery
{
    private readonly FmsBlazorHostState hostState;

    public FmsCurrentOrganisationQuery(FmsBlazorHostState hostState)
    {
        this.hostState = hostState;
    }

    public Task<IEnumerable<OrgSumm>> GetAllAsync()
    {
        // Reading the state once into a local means the null check and the returned value refer to
        // the same instance.
        OrgSumm? organisation = hostState.CurrentOrganisation;

        return Task.FromResult<IEnumerable<OrgSumm>>(organisation == null
            ? Enumerable.Empty<OrgSumm>()
            : [organisation]);
    }

    public Task<Result<TalredexOrganisation>> GetAsync(string orgCode)
    {
        OrgSumm? organisation = hostState.CurrentOrganisation;

        // Codes are compared ordinally, ignoring case, so "abc" matches an open organisation coded
        // "ABC".
        if (organisation == null || !string.Equals(organisation.Code, orgCode, StringComparison.OrdinalIgnoreCase))
            return Task.FromResult(Result.Fail<TalredexOrganisation>("Organisation is not open in FMS."));

        return Task.FromResult(Result.Succeed(ToTalredexOrganisation(organisation), "ok"));
    }

    public Task<IEnumerable<OrgSumm>> GetSummsAsync(IEnumerable<string> orgCodes)
    {
        OrgSumm? organisation = hostState.CurrentOrganisation;

        return Task.FromResult<IEnumerable<OrgSumm>>(
            organisation != null && ContainsCode(orgCodes, organisation.Code)
                ? [organisation]
                : Enumerable.Empty<OrgSumm>());
    }

    public Task<Result<IEnumerable<TalredexOrganisation>>> GetManyAsync(IEnumerable<string> orgCodes)
    {
        OrgSumm? organisation = hostState.CurrentOrganisation;

        // Asking for codes that are not open is not an error here; the caller gets success with an
        // empty sequence.
        if (organisation == null || !ContainsCode(orgCodes, organisation.Code))
            return Task.FromResult(Result.Succeed<IEnumerable<TalredexOrganisation>>([], "ok"));

        return Task.FromResult(Result.Succeed<IEnumerable<TalredexOrganisation>>(
            [ToTalredexOrganisation(organisation)],
            "ok"));
    }

    private static bool ContainsCode(IEnumerable<string> orgCodes, string code)
    {
        return orgCodes.Any(orgCode => string.Equals(orgCode, code, StringComparison.OrdinalIgnoreCase));
    }

    private static TalredexOrganisation ToTalredexOrganisation(OrgSumm organisation)
    {
        // Code, name and short code come from the summary, while the data source label and default
        // feature set are fixed for every organisation returned.
        return new TalredexOrganisation(
            organisation.Code,
            organisation.Name,
            organisation.ShortCode,
            "FarmDb",
            FeatureSet.CreateDefault());
    }
}
