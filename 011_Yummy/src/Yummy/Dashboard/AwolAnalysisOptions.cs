/*
 * Records describe suppression rules: a stored, active rule and a request to create one, each
 * optionally narrowed to a source organisation or a region through init-only properties beside the
 * positional ones, plus tunable thresholds for the analysis.
 */
namespace Yummy.Dashboard;

public sealed record AwolActiveSuppressionRule(
    Guid Id,
    AwolSuppressionRuleScope Scope,
    int ContractorId,
    string ContractorName,
    int? EmployeeId,
    string? WorkerName,
    string? Reason,
    DateOnly? StartsOn,
    string? CreatedBy,
    DateTimeOffset CreatedAt)
{
    public string? SourceOrgCode { get; init; }

    public bool IsSourceScoped { get; init; }

    public string? Region { get; init; }

    public bool IsRegionScoped { get; init; }

    public string CohortRegion => AwolSource.NormalizeRegion(Region);

    /// <summary>
    /// The scope flags decide which values reach the label, not whether those values are set. For
    /// example, a Region with IsRegionScoped false is passed as null, and with both flags false the
    /// label is "All sources".
    /// </summary>
    public string SourceLabel => IsSourceScoped || IsRegionScoped
        ? AwolSource.GetCohortLabel(IsSourceScoped ? SourceOrgCode : null, IsRegionScoped ? Region : null)
        : "All sources";
}

public sealed record AwolCreateSuppressionRuleRequest(
    AwolSuppressionRuleScope Scope,
    int ContractorId,
    int? EmployeeId,
    string? Reason,
    DateOnly? StartsOn)
{
    public string? SourceOrgCode { get; init; }

    public bool IsSourceScoped { get; init; }

    public string? Region { get; init; }

    public bool IsRegionScoped { get; init; }
}

/// <summary>
/// Every parameter has a default, so new AwolAnalysisOptions() needs no arguments.
/// </summary>
public sealed record AwolAnalysisOptions(
    int StrongOnDayPrimaryWorkerThreshold = 3,
    int MinimumCoreTeamAppearances = 3,
    decimal MinimumCoreTeamParticipationRatio = 0.60m,
    int RecentStrongOnDayLookback = 5,
    decimal StrongOnDayBaselineRatio = 0.75m,
    decimal ModerateOnDayBaselineRatio = 0.45m,
    int MinimumBaselineStrongOnDays = 3,
    int StaleWorkerMissedOnDayGap = 5);
