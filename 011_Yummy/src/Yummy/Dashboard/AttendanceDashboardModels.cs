/*
 * Builds the full attendance dashboard payload and a smaller tile payload made from it.
 * FromSummary copies the dates and headline counts unchanged, turns the repeat-worker and
 * suppression-rule lists into counts, and keeps at most three contractors.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Yummy.Dashboard;

public sealed record AwolDashboardSummaryPayload(
    DateOnly WorkDate,
    DateOnly WindowStart,
    DateOnly WindowEnd,
    int AwolCount,
    int OnContractorCount,
    int SeasonalWorkerCount,
    IReadOnlyList<AwolContractorSummary> Contractors,
    IReadOnlyList<AwolWorkerRow> Rows)
{
    /// <summary>
    /// These lists default to empty arrays, so a payload built without them gives zero counts in
    /// FromSummary.
    /// </summary>
    public IReadOnlyList<AwolFormingWorkerRow> FormingWorkers { get; init; } = [];
    public IReadOnlyList<AwolActiveSuppressionRule> ActiveSuppressionRules { get; init; } = [];
    public IReadOnlyList<AwolContractorTrendSummary> ContractorTrends { get; init; } = [];
    public IReadOnlyList<AwolWorkerTrendSummary> RepeatWorkerTrends { get; init; } = [];
}

public sealed record AwolTileSummaryPayload(
    DateOnly WorkDate,
    DateOnly WindowStart,
    DateOnly WindowEnd,
    int AwolCount,
    int OnContractorCount,
    int SeasonalWorkerCount,
    int RepeatWorkerCount,
    int ActiveMuteCount,
    IReadOnlyList<AwolTileContractorSummary> Contractors)
{
    public static AwolTileSummaryPayload FromSummary(AwolDashboardSummaryPayload summary)
    {
        // Keeps contractors that are on day or have any AWOL, ordered by AWOL count, then on-day
        // first, then name and source label, and takes three. For example, counts 5 off-day, 2
        // on-day, 2 off-day and 0 off-day keep the first three in that order and drop the last.
        var contractors = summary.Contractors
            .Where(item => item.IsOnDay || item.AwolCount > 0)
            .OrderByDescending(item => item.AwolCount)
            .ThenByDescending(item => item.IsOnDay)
            .ThenBy(item => item.ContractorName)
            .ThenBy(item => item.SourceLabel)
            .Take(3)
            .Select(item => new AwolTileContractorSummary(
                item.ContractorId,
                item.ContractorName,
                item.IsOnDay,
                item.IsMuted,
                item.AwolCount,
                item.PresentWorkerCount,
                item.SeasonalWorkerCount,
                item.OnDayStrength)
            {
                SourceOrgCode = item.SourceOrgCode,
                CohortRegion = item.CohortRegion,
                SourceLabel = item.SourceLabel
            })
            .ToArray();

        // The repeat-worker and active-mute totals are the list lengths, not separate tallies.
        return new AwolTileSummaryPayload(
            summary.WorkDate,
            summary.WindowStart,
            summary.WindowEnd,
            summary.AwolCount,
            summary.OnContractorCount,
            summary.SeasonalWorkerCount,
            summary.RepeatWorkerTrends.Count,
            summary.ActiveSuppressionRules.Count,
            contractors);
    }
}
