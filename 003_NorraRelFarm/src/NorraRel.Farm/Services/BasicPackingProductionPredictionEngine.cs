/*
 * Estimates today's packed kilograms for a farm and season by multiplying today's recorded harvest
 * by the packed-to-harvested ratio of recent days, and reports whether picking is still underway.
 * PredictTodayAsync checks its inputs in a fixed order and returns a not-available result with a
 * reason at the first failure: no farm, today outside the season, no packing data, no harvest
 * rows, no harvest today, or fewer than three sample days. Harvest rows come from the harvest
 * query, while packing rows are supplied by the caller. The activity query is consulted only after
 * an estimate can be made.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Talredex.Central;
using Talredex.Work.Activity;
using NorraRel.Farm.Contracts;
using Yummy.Agronomy;
using Yummy.Packing.PunnetIssue;
using Yummy.Types;

namespace NorraRel.Farm.Services;

public sealed class BasicPackingProductionPredictionEngine : IPackingProductionPredictionEngine
{
    /// <summary>
    /// Caps the number of past days used for the ratio; a full sample of seven also raises
    /// confidence from "Low" to "Simple".
    /// </summary>
    private const int SampleDays = 7;

    private readonly IHarvestProductionSeasonQuery harvestQuery;
    private readonly IProductionPredictionActivityQuery activityQuery;

    public BasicPackingProductionPredictionEngine(
        IHarvestProductionSeasonQuery harvestQuery,
        IProductionPredictionActivityQuery activityQuery)
    {
        this.harvestQuery = harvestQuery;
        this.activityQuery = activityQuery;
    }

    public async Task<PackingProductionPrediction> PredictTodayAsync(
        OrgSumm organisation,
        YummySeason season,
        PunnetPackingSeasonPerformanceWindowRead? production,
        CancellationToken cancellationToken = default)
    {
        var today = DateTime.Today;
        if (organisation is null)
            return PackingProductionPrediction.NotAvailable(today, "Select a farm to estimate today's production.");
        // Season bounds are compared by date only, so the start day and the end day both count as
        // inside the season.
        if (today < season.StartDate.Date || today > season.EndDate.Date)
            return PackingProductionPrediction.NotAvailable(today, "Today is outside the selected season.");
        if (production is null)
            return PackingProductionPrediction.NotAvailable(today, "Packing production is not loaded yet.");

        var harvest = await harvestQuery.GetBlockUnitHarvestSeasonWindowAsync(
            organisation,
            season,
            cancellationToken);
        // A null harvest result is treated the same as an empty one.
        var harvestRows = harvest?.Rows.ToArray() ?? Array.Empty<BlockUnitProductionDay>();
        if (harvestRows.Length == 0)
            return PackingProductionPrediction.NotAvailable(today, "Harvest production is not available for this estimate.");

        var productionRows = production.Rows.ToArray();
        var harvestToday = HarvestKgsOn(harvestRows, today);
        var packedToday = PackedKgsOn(productionRows, today);
        // Only today's harvest must be positive; today's packed total may be zero and is passed
        // through as it is.
        if (harvestToday <= 0m)
            return PackingProductionPrediction.NotAvailable(today, "No packable harvest has been recorded for today yet.");

        // Only days before today are candidates; dates found in either source are merged and
        // ordered newest first.
        var allDates = harvestRows
            .Select(row => row.WorkDate.Date)
            .Union(productionRows.Select(row => row.WorkDate.Date))
            .Where(date => date < today)
            .Distinct()
            .OrderByDescending(date => date);

        // Days missing either harvest or packing are skipped, so the sample holds the newest days
        // that have both, up to seven, and may reach far back.
        var sampleRows = allDates
            .Select(date => new
            {
                Date = date,
                HarvestKgs = HarvestKgsOn(harvestRows, date),
                PackedKgs = PackedKgsOn(productionRows, date)
            })
            .Where(row => row.HarvestKgs > 0m && row.PackedKgs > 0m)
            .Take(SampleDays)
            .ToArray();

        if (sampleRows.Length < 3)
            return PackingProductionPrediction.NotAvailable(today, "Need at least three recent harvest and packing days before estimating production.");

        // This is a ratio of totals, not an average of daily ratios, so heavier days weigh more.
        // For example, days of 1,000/800, 500/450 and 500/400 kg harvested/packed give 1,650 /
        // 2,000 = 0.825, and 1,200 kg harvested today predicts 990 kg packed.
        var averageRatio = sampleRows.Sum(row => row.PackedKgs) / sampleRows.Sum(row => row.HarvestKgs);
        var predictedPackedKgs = harvestToday * averageRatio;
        // Activity is requested for today only, with today as both the start and the end of the
        // range.
        var activity = await activityQuery.GetActivityAsync(
            organisation,
            DateOnly.FromDateTime(today),
            DateOnly.FromDateTime(today),
            cancellationToken);
        var picking = ToPickingActivityStatus(activity);
        var confidence = sampleRows.Length >= SampleDays ? "Simple" : "Low";
        var notes = picking.IsOngoing
            ? "Projection may lift because picking is still underway."
            : "Projection is based on recorded harvest and recent packing conversion.";

        return new PackingProductionPrediction(
            true,
            today,
            harvestToday,
            packedToday,
            predictedPackedKgs,
            averageRatio,
            sampleRows.Length,
            picking.IsOngoing,
            picking.OngoingWorkerCount,
            confidence,
            notes);
    }

    /// <summary>
    /// Rubbish rows are excluded, and only the date part is matched, so the time of day is ignored.
    /// </summary>
    private static decimal HarvestKgsOn(IEnumerable<BlockUnitProductionDay> rows, DateTime date) =>
        rows.Where(row => row.WorkDate.Date == date.Date && !row.IsRubbish).Sum(row => row.Kgs);

    private static decimal PackedKgsOn(IEnumerable<PunnetPackingSeasonPerformanceDay> rows, DateTime date) =>
        rows.Where(row => row.WorkDate.Date == date.Date).Sum(row => row.KgsPacked);

    /// <summary>
    /// A null snapshot reads as no ongoing picking, no workers and no sessions.
    /// </summary>
    private static PickingActivityStatus ToPickingActivityStatus(WorkActivitySnapshot? activity)
    {
        if (activity is null)
            return new PickingActivityStatus(false, 0, 0);

        var pickingSessions = activity.Sessions.Where(IsPickingSession).ToArray();
        var ongoingSessions = pickingSessions.Where(IsOngoing).ToArray();
        // Each ongoing session adds its rollup participant count, or its own worker count when
        // that is not positive. SessionCount includes every picking session, ongoing or not.
        return new PickingActivityStatus(
            ongoingSessions.Length > 0,
            ongoingSessions.Sum(session => session.Rollup.ParticipantCount > 0 ? session.Rollup.ParticipantCount : session.WorkerCount),
            pickingSessions.Length);
    }

    /// <summary>
    /// A session counts as picking if it comes from a team-pick or pick-record source, or if it
    /// lists picking among its work modes.
    /// </summary>
    private static bool IsPickingSession(WorkSessionSummary session)
        => session.Key.SourceTable is WorkSessionSourceTable.TeamPick or WorkSessionSourceTable.PickRecord
           || session.WorkModes.Contains(WorkMode.Picking);

    /// <summary>
    /// Any one of these three flags is enough to mark a session as ongoing.
    /// </summary>
    private static bool IsOngoing(WorkSessionSummary session)
        => session.IsActive
           || session.Session.IsActive
           || session.Session.Lifecycle.State == Talredex.Work.Sessions.WorkSessionLifecycleState.Ongoing;

    private sealed record PickingActivityStatus(bool IsOngoing, int OngoingWorkerCount, int SessionCount);
}
