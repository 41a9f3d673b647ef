/*
 * Serves organisation lookups from an in-memory snapshot taken from another
 * IOrganisationInfoQuery, and reloads that snapshot once it is older than a set expiry. Every
 * lookup first calls check, which refetches all infos from the wrapped query when due and rebuilds
 * the matching Organisation list in the same step. The multi-code lookups ignore case, while the
 * single-code lookups use exact string equality. A static method also builds fixed sample infos
 * that have nothing to do with the cache.
 */
using Talredex;

namespace Yummy.Central;

public class CachedOrganisationQuery : IOrganisationInfoQuery
{
    private readonly IOrganisationInfoQuery q; 
    private List<OrganisationInfo>? infos = null;
    private List<Organisation> orgs = null;
    /// <summary>
    /// Tick count of the last reload. It starts at zero, so on the first call the elapsed span is
    /// the whole current tick count and a load happens.
    /// </summary>
    private long lastCheck ;
    TimeSpan expiry;

    public CachedOrganisationQuery(IOrganisationInfoQuery q, TimeSpan expiry)
    {
        this.q = q;
        this.expiry = expiry; 
    }

    private void check()
    { 
        // Reloads only when strictly more than expiry has passed. With a five-minute expiry and a
        // reload at 10:00, a call at 10:04 reuses the lists and a call at 10:06 reloads. If the
        // source throws, lastCheck is not advanced, so the next call tries again.
        if (TimeSpan.FromTicks(DateTime.Now.Ticks - lastCheck) > expiry)
        {
            infos = new List<OrganisationInfo>(q.GetInfos());
            // orgs is derived from the fresh infos in the same order, which keeps the two lists in
            // step.
            orgs = new List<Organisation>(infos.Select(a => a.ToOrganisation()));
            lastCheck = DateTime.Now.Ticks;
        }
    } 
    public async Task<IEnumerable<Organisation>> GetAllAsync()
    {
        check();
        // Returns an array copy, so callers cannot change the cached list.
        return orgs.ToArray();
    }
    public async Task<IEnumerable<OrgSumm>> GetSummsAsync(IEnumerable<string> codes)
    {
        check();
        // A null codes sequence becomes empty and gives an empty result. Matching ignores case, so
        // a requested "ab" finds a stored "AB".
        var codeSet = new HashSet<string>(codes ?? [], StringComparer.OrdinalIgnoreCase);
        return orgs.Where(a => codeSet.Contains(a.Code))
            .Select(a => new OrgSumm(a.Code, a.Name, a.ShortCode, null))
            .ToArray();
    }
    public async Task<Organisation?> GetAsync(string code)
    {
        check();
        // Unlike GetManyAsync, this uses exact, case-sensitive equality, so "ab" does not find
        // "AB" and the result is null.
        return orgs.FirstOrDefault(a=>a.Code == code);
    }
    public async Task<IEnumerable<Organisation>> GetManyAsync(IEnumerable<string> codes)
    {
        check();
        var codeSet = new HashSet<string>(codes ?? [], StringComparer.OrdinalIgnoreCase);
        return orgs.Where(a => codeSet.Contains(a.Code)).ToArray();
    }

    public OrganisationInfo? GetInfo(string code)
    {
        check();
        return infos.FirstOrDefault(a => a.Code == code);    
    }

    public IEnumerable<OrganisationInfo> GetInfos()
    {
        check();
        // Returns the cached list itself, not a copy. A later reload swaps in a new list, so an
        // earlier result keeps the old snapshot.
        return infos!;
    }

    /// <summary>
    /// Generates fake data useful for designing layouts in the UI
    /// </summary>
    /// <returns></returns>
    public static IEnumerable<OrganisationInfo> GetSampleData()
    {
        // All six sample entries share this one URI string.
        var uri = "https://api.farmsuite.example/";
        var northvale = new OrganisationInfo("NV", "northvale", "NVAL", "Northvale Orchards", 0, 1, new SemVersion(1, 3, 0), new SemVersion(1, 0, 0), new SemVersion(1, 0, 0), uri, 1, FeatureSet.FromFeatures("Agronomy,Payroll,PayrollPaymentSummaries,PayrollCostBreakdown"));
        var hillbrook = new OrganisationInfo("HB", "hillbrook", "HILB", "Hillbrook Growers", 3, 1, new SemVersion(1, 3, 0), new SemVersion(1, 0, 0), new SemVersion(1, 0, 0), uri, 1, FeatureSet.FromFeatures("Payroll"));
        var westcreek = new OrganisationInfo("WC", "westcreek", "WCRK", "Westcreek", 2, 1, new SemVersion(1, 3, 0), new SemVersion(1, 0, 0), new SemVersion(1, 0, 0), uri, 7, FeatureSet.FromFeatures("Agronomy,Payroll,PayrollPaymentSummaries,PayrollCostBreakdown"));
        var greenmeadow  = new OrganisationInfo("GM", "greenmeadow", "GRNM", "Greenmeadow Produce", 1, 1, new SemVersion(1, 3, 0), new SemVersion(1, 0, 0), new SemVersion(1, 0, 0), uri, 1, FeatureSet.FromFeatures("Agronomy,Payroll,PayrollPaymentSummaries,PayrollCostBreakdown"));
        var riverpoint = new OrganisationInfo("RVP", "riverpoint", "RVP", "Riverpoint Fresh", 1, 1, new SemVersion(1, 3, 0), new SemVersion(1, 0, 0), new SemVersion(1, 0, 0), uri, 1,FeatureSet.FromFeatures("Payroll,PayrollPaymentSummaries,PayrollCostBreakdown"));
        var stonepeak = new OrganisationInfo("SPC", "stonepeak", "STPK", "Stonepeak Packing", 1, 1, new SemVersion(1, 3, 0), new SemVersion(1, 0, 0), new SemVersion(1, 0, 0), uri, 1, FeatureSet.FromFeatures("Payroll,PayrollPaymentSummaries,PayrollCostBreakdown")); 

        // A new list is built on each call, so callers can change it without affecting later
        // calls.
        return new List<OrganisationInfo>([northvale, hillbrook, westcreek, greenmeadow, riverpoint, stonepeak]);

    }
}
