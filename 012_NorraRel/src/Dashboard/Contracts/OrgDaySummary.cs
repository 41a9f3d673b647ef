/*
 * Immutable record of one work date's unique worker count, total hours and an optional estimated
 * cost.
 */
namespace NorraRel.Dashboard.Contracts;

public sealed record OrgDaySummary(
    DateOnly WorkDate,
    int UniqueWorkerCount,
    decimal TotalHours,
    decimal? EstimatedCost);
