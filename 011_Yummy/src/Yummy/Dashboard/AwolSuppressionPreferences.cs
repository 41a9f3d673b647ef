/*
 * Holds AWOL suppression rules as an immutable record whose update methods return a new copy
 * stamped with the current schema version and leave the original unchanged. AddRule keeps the list
 * sorted. UnmuteRule closes every active rule that shares the target's key. Resolve reduces the
 * rules active on a work date to muted contractors, fully muted contractor ids and suppressed
 * workers.
 */
namespace Yummy.Dashboard;

public sealed record AwolSuppressionPreferences(
    int SchemaVersion,
    IReadOnlyList<AwolSuppressionRule> Rules)
{
    public const int CurrentSchemaVersion = 1;
    public const string SettingKey = "AwolSuppressionRules";

    public static readonly AwolSuppressionPreferences Empty = new(
        CurrentSchemaVersion,
        []);

    public AwolSuppressionPreferences AddRule(AwolSuppressionRule rule)
    {
        // False sorts before true, so rules with no UnmutedAt come first, then by scope,
        // contractor, source, region, employee and creation time. The stored order therefore does
        // not depend on insertion order, and duplicate rules are kept.
        var updated = this with
        {
            SchemaVersion = CurrentSchemaVersion,
            Rules = Rules
                .Append(rule)
                .OrderBy(item => item.UnmutedAt.HasValue)
                .ThenBy(item => item.Scope)
                .ThenBy(item => item.ContractorId)
                .ThenBy(item => item.SourceOrgCode, StringComparer.OrdinalIgnoreCase)
                .ThenBy(item => item.Region, StringComparer.OrdinalIgnoreCase)
                .ThenBy(item => item.EmployeeId)
                .ThenBy(item => item.CreatedAt)
                .ToArray()
        };
        return updated;
    }

    public AwolSuppressionPreferences UnmuteRule(
        Guid ruleId,
        string unmutedBy,
        DateTimeOffset unmutedAt)
    {
        // Only a still-active rule can be the target, so an unknown or already-unmuted id returns
        // this unchanged and repeating the call is harmless.
        var target = Rules.FirstOrDefault(rule => rule.Id == ruleId && !rule.UnmutedAt.HasValue);
        if (target is null)
            return this;

        // Every active rule with the same scope, contractor, source, region, employee and scoping
        // flags is unmuted together, so a duplicate added earlier cannot keep the suppression
        // alive.
        return this with
        {
            SchemaVersion = CurrentSchemaVersion,
            Rules = Rules.Select(rule =>
                !rule.UnmutedAt.HasValue &&
                rule.Scope == target.Scope &&
                rule.ContractorId == target.ContractorId &&
                rule.IsSourceScoped == target.IsSourceScoped &&
                SameSource(rule.SourceOrgCode, target.SourceOrgCode) &&
                rule.IsRegionScoped == target.IsRegionScoped &&
                SameRegion(rule.Region, target.Region) &&
                rule.EmployeeId == target.EmployeeId
                    ? rule with
                    {
                        UnmutedBy = unmutedBy,
                        UnmutedAt = unmutedAt
                    }
                    : rule)
                .ToArray()
        };
    }

    public AwolResolvedSuppressionRules Resolve(DateOnly workDate)
    {
        var active = Rules
            .Where(rule => rule.IsActiveOn(workDate))
            .ToArray();
        var mutedContractors = active
            .Where(rule => rule.Scope == AwolSuppressionRuleScope.Contractor)
            .Select(rule => new AwolMutedContractor(
                    rule.ContractorId,
                    rule.SourceOrgCode,
                    rule.IsSourceScoped)
            {
                Region = rule.Region,
                IsRegionScoped = rule.IsRegionScoped
            })
            .Distinct()
            .OrderBy(rule => rule.ContractorId)
            .ThenBy(rule => rule.SourceOrgCode, StringComparer.OrdinalIgnoreCase)
            .ToArray();
        // Only mutes with neither source nor region scope yield ids: contractor 7 muted for one
        // source appears in MutedContractors but not here.
        var mutedIds = mutedContractors
            .Where(rule => !rule.IsSourceScoped && !rule.IsRegionScoped)
            .Select(rule => rule.ContractorId)
            .Distinct()
            .OrderBy(id => id)
            .ToArray();
        // Employee-scoped rules must carry an EmployeeId, because Value throws when it is null.
        var suppressedWorkers = active
            .Where(rule => rule.Scope == AwolSuppressionRuleScope.Employee)
            .Select(rule => new AwolSuppressedWorker(
                rule.ContractorId,
                rule.EmployeeId!.Value))
            .Distinct()
            .OrderBy(worker => worker.ContractorId)
            .ThenBy(worker => worker.EmployeeId)
            .ToArray();

        return new AwolResolvedSuppressionRules(mutedIds, suppressedWorkers)
        {
            MutedContractors = mutedContractors
        };
    }

    /// <summary>
    /// Codes match after AwolSource normalization, ignoring case.
    /// </summary>
    private static bool SameSource(string? left, string? right) =>
        string.Equals(
            AwolSource.NormalizeOrgCode(left),
            AwolSource.NormalizeOrgCode(right),
            StringComparison.OrdinalIgnoreCase);

    private static bool SameRegion(string? left, string? right) =>
        AwolSource.SameRegion(left, right);
}

public sealed record AwolResolvedSuppressionRules(
    IReadOnlyList<int> MutedContractorIds,
    IReadOnlyList<AwolSuppressedWorker> SuppressedWorkers)
{
    /// <summary>
    /// Defaults to empty, so a result built from only the two lists reports no scoped contractor
    /// mutes.
    /// </summary>
    public IReadOnlyList<AwolMutedContractor> MutedContractors { get; init; } = [];
}
