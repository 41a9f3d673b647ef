namespace Yummy.Dashboard;

/// <summary>
/// A muted rule. Scope determines what a single rule mutes: one employee, or a whole contractor.
/// <c>Unmute</c> hides a rule without deleting it, so the history stays.
/// <para>
/// Source scoping is carried as an TalreDex OrgCode (the source's trust name). A rule can
/// additionally be limited to a region; <see cref="IsSourceScoped"/> and
/// <see cref="IsRegionScoped"/> say which of the two apply.
/// </para>
/// </summary>
public sealed record AwolSuppressionRule(
    Guid Id,
    AwolSuppressionRuleScope Scope,
    int ContractorId,
    int? EmployeeId,
    string Reason,
    DateOnly? StartsOn,
    string CreatedBy,
    DateTimeOffset CreatedAt,
    string? UnmutedBy,
    DateTimeOffset? UnmutedAt)
{
    /// <summary>Source (TalreDex OrgCode) the rule is limited to.</summary>
    public string? SourceOrgCode { get; init; }

    /// <summary>True when the rule only applies to its <see cref="SourceOrgCode"/>.</summary>
    public bool IsSourceScoped { get; init; }

    /// <summary>Region the rule is limited to.</summary>
    public string? Region { get; init; }

    /// <summary>True when the rule only applies to its <see cref="Region"/>.</summary>
    public bool IsRegionScoped { get; init; }

    /// <summary>
    /// Cohort region, normalized through <see cref="AwolSource.NormalizeRegion"/> so case
    /// differences cannot silently break the match.
    /// </summary>
    public string? CohortRegion => AwolSource.NormalizeRegion(Region);

    /// <summary>
    /// Short human label for the source cohort of this rule. "All sources" for rules that are
    /// neither source- nor region-scoped.
    /// </summary>
    public string SourceLabel =>
        !IsSourceScoped && !IsRegionScoped ? "All sources"
        : AwolSource.GetCohortLabel(IsSourceScoped ? SourceOrgCode : null, IsRegionScoped ? Region : null);

    /// <summary>True when <paramref name="workDate"/> falls on or after <see cref="StartsOn"/> and the rule has not been unmuted.</summary>
    public bool IsActiveOn(DateOnly workDate)
    {
        // An unmuted rule stays inactive for every date, even ones after StartsOn, because
        // unmuting is kept as history rather than deleting the rule.
        if (UnmutedAt is not null)
        {
            return false;
        }

        // A null StartsOn means the rule has no start bound and applies to any work date. The
        // comparison is inclusive, so a rule starting on 2024-03-10 already mutes that day and
        // only earlier dates fall through.
        if (StartsOn is not null && workDate < StartsOn.Value)
        {
            return false;
        }

        // Source and region scoping are not checked here; this only answers whether the rule is in
        // force on the date.
        return true;
    }
}
