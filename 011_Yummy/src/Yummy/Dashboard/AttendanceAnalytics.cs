/*
 * Two immutable records that serialize to and from JSON: a per-worker row with first and last seen
 * dates and counts of on-days since first seen, and a per-contractor summary with window counts
 * and a rate. Name, code and location-name members carry RedactableField with the Auxiliary
 * category. Source, cohort and location details sit in init-only properties outside the positional
 * constructor.
 */
using System.Collections.Immutable;
using System.Text.Json;
using System.Text.Json.Serialization;
using Yummy.Plonk.Schema;

namespace Yummy.Dashboard;

/// <summary>
/// JsonConstructor makes System.Text.Json build the record through its positional constructor;
/// init-only properties below are then set by name when present.
/// </summary>
[method: JsonConstructor]
public sealed record AwolFormingWorkerRow(
    int ContractorId,
    [property: RedactableField(RedactionCategory.Auxiliary)]
    string ContractorName,
    int EmployeeId,
    [property: RedactableField(RedactionCategory.Auxiliary)]
    string WorkerName,
    [property: RedactableField(RedactionCategory.Auxiliary)]
    string? WorkerCode,
    DateOnly WorkDate,
    DateOnly FirstSeenDate,
    DateOnly? LastSeenDate,
    int SeenOnDaysSinceFirstSeen,
    int OnDaysSinceFirstSeen,
    int MissedOnDaysSinceFirstSeen
)
{
    /// <summary>
    /// null! only silences the nullable warning; if neither an initializer nor the JSON supplies a
    /// value, this stays null at runtime.
    /// </summary>
    public string SourceOrgCode { get; init; } = null!;
    public string? CohortRegion { get; init; } = null;
    public string SourceLabel { get; init; } = string.Empty;
    public int? LocationId { get; init; } = null;
    [property: RedactableField(RedactionCategory.Auxiliary)]
    public string? LocationName { get; init; } = null;
    public string? LocationRegion { get; init; } = null;
    public string? LocationOrgCode { get; init; } = null;
    public string? SessionOrgCode { get; init; } = null;
}

[method: JsonConstructor]
public sealed record AwolContractorTrendSummary(
    int ContractorId,
    [property: RedactableField(RedactionCategory.Auxiliary)]
    string ContractorName,
    int OnDaysInWindow,
    int CoreWorkerCount,
    int AwolWorkerDaysInWindow,
    int RepeatAwolWorkerCount,
    int ThinTeamDayCount,
    decimal AwolRate
)
{
    public string SourceOrgCode { get; init; } = null!;
    public string? CohortRegion { get; init; } = null;
    public string SourceLabel { get; init; } = string.Empty;
}
