/*
 * Defines the records for worker identity, entitlement balances, daily worker activity and
 * suppressed workers, plus helpers that normalize org codes and regions so they can be compared
 * and labelled. A daily activity fact works out its source org code from the location's code,
 * falling back to the session's. It then joins that code with the normalized region into a cohort
 * label such as "ABC / North".
 */
namespace Yummy.Dashboard;

public sealed record AwolWorkerIdentity(
    int ContractorId,
    int EmployeeId);

public sealed record AwolEmployeeEntitlementBalance(
    int ContractorId,
    int EmployeeId,
    string EmploymentBasis,
    bool ToilEnabled,
    bool FlexEnabled,
    decimal AnnualLeaveBalance,
    decimal PersonalLeaveBalance,
    decimal ToilBalance);

public static class AwolSource
{
    public const string HomeFarmLabel = "Home farm";

    /// <summary>
    /// Blank or whitespace input gives null; anything else is trimmed and upper-cased, so " abc "
    /// becomes "ABC".
    /// </summary>
    public static string? NormalizeOrgCode(string? orgCode)
    {
        return string.IsNullOrWhiteSpace(orgCode)
            ? null
            : orgCode.Trim().ToUpperInvariant();
    }

    /// <summary>
    /// "Default" in any letter case counts as no region, so it drops out of labels and compares
    /// equal to a missing region.
    /// </summary>
    public static string? NormalizeRegion(string? region)
    {
        if (string.IsNullOrWhiteSpace(region))
        {
            return null;
        }

        var trimmed = region.Trim();
        return string.Equals(trimmed, "Default", StringComparison.OrdinalIgnoreCase)
            ? null
            : trimmed;
    }

    /// <summary>
    /// A missing code becomes an empty string rather than null.
    /// </summary>
    public static string GetSourceLabel(string? sourceOrgCode)
    {
        return NormalizeOrgCode(sourceOrgCode) ?? string.Empty;
    }

    /// <summary>
    /// Empty parts are skipped, so org "abc" with region "Default" gives "ABC", and both missing
    /// gives "".
    /// </summary>
    public static string GetCohortLabel(string? sourceOrgCode, string? region)
    {
        var parts = new[]
            {
                GetSourceLabel(sourceOrgCode),
                NormalizeRegion(region),
            }
            .Where(part => !string.IsNullOrWhiteSpace(part));

        return string.Join(" / ", parts);
    }

    /// <summary>
    /// Two missing or blank codes count as the same source, because both normalize to null.
    /// </summary>
    public static bool SameSource(string? left, string? right)
    {
        return string.Equals(
            NormalizeOrgCode(left),
            NormalizeOrgCode(right),
            StringComparison.OrdinalIgnoreCase);
    }

    public static bool SameRegion(string? left, string? right)
    {
        return string.Equals(
            NormalizeRegion(left),
            NormalizeRegion(right),
            StringComparison.OrdinalIgnoreCase);
    }

}

public sealed record AwolDailyWorkerActivityFact(
    DateOnly WorkDate,
    int ContractorId,
    string ContractorName,
    int EmployeeId,
    string WorkerName,
    string WorkerCode,
    bool HasTimesheet,
    bool HasPrimaryActivity,
    int ActivityCount,
    IReadOnlyList<string> ActivitySystemCodes)
{
    /// <summary>
    /// Unless an initializer sets it, the basis is "C".
    /// </summary>
    public string EmploymentBasis { get; init; } = "C";

    public bool ToilEnabled { get; init; }

    public bool FlexEnabled { get; init; }

    public int? LocationId { get; init; }

    public string? LocationName { get; init; }

    public string? LocationRegion { get; init; }

    public string? LocationOrgCode { get; init; }

    public string? SessionOrgCode { get; init; }

    /// <summary>
    /// The session code is used only when the location code is blank or absent.
    /// </summary>
    public string? SourceOrgCode => AwolSource.NormalizeOrgCode(LocationOrgCode)
        ?? AwolSource.NormalizeOrgCode(SessionOrgCode);

    public string? CohortRegion => AwolSource.NormalizeRegion(LocationRegion);

    public string SourceLabel => AwolSource.GetCohortLabel(
        SourceOrgCode,
        CohortRegion);
}

public sealed record AwolSuppressedWorker(
    int ContractorId,
    int EmployeeId);
