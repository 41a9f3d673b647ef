/*
 * Models one picking session: identifying and place fields, an array of per-unit stats, and start
 * and finish times. Its read-only members recompute net weights, counts, cost rates and the
 * dominant container or pay variant names from that array on each read. They are marked ignored
 * for Protobuf and JSON. Apply takes times and lunch from a time-set event, and GetDailySessions
 * merges sessions that share a day, session and place. GetKey builds a cache key from the
 * identifying fields that GetVars returns.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using FusionCacheIntent = Yummy.App.FusionCacheIntentOptions;
using Newtonsoft.Json;
using ProtoBuf;
using Yummy.List;
using Yummy.Performance;
using Yummy.Work;
using ZiggyCreatures.Caching.Fusion;

namespace Yummy.Picking;

public class PickSession : ISessionStats
{
    public PickSession(
        int? sessionId,
        string sessionTitle,
        DateTime workDate,
        string divisionCode,
        string divisionName,
        int locationId,
        string locationName,
        int activityId,
        string activityName,
        int? contractorId,
        string contractorName,
        PickSessionStatsUnit[] unitStats,
        int workerCount,
        DateTimeOffset startTime,
        DateTimeOffset? finishTime,
        bool isOngoing,
        string payCalculator,
        WorkSourceTable table,
        DateTimeOffset? declaredFinishTime = null,
        DateTimeOffset? declaredStartTime = null
    )
    {
        SessionId = sessionId;
        SessionTitle = sessionTitle;
        WorkDate = workDate;
        DivisionCode = divisionCode;
        DivisionName = divisionName;
        LocationId = locationId;
        LocationName = locationName;
        ActivityId = activityId;
        ActivityName = activityName;
        ContractorId = contractorId;
        ContractorName = contractorName;
        UnitStats = unitStats;
        WorkerCount = workerCount;
        StartTime = startTime;
        DeclaredStartTime = declaredStartTime;
        FinishTime = finishTime;
        DeclaredFinishTime = declaredFinishTime;
        IsOngoing = isOngoing;
        PayCalculator = payCalculator;
        Table = table;
    }

    public int? SessionId { get; private set; }
    public string SessionTitle { get; set; }
    public DateTime WorkDate { get; private set; }
    public string DivisionCode { get; private set; }
    public string DivisionName { get; private set; }
    public int LocationId { get; private set; }
    public string LocationName { get; private set; }
    public int ActivityId { get; private set; }
    public string ActivityName { get; private set; }
    public int? ContractorId { get; private set; }
    public string ContractorName { get; private set; }

    /// <summary>
    /// Every aggregate below is recomputed from this array on each read. An empty array gives zero
    /// totals and null rates.
    /// </summary>
    public PickSessionStatsUnit[] UnitStats { get; private set; }

    /// <summary>
    /// The constructor does not set this, so it starts at zero. Only SetLunch or a lunch time
    /// passed to Apply changes it.
    /// </summary>
    private double lunchHours;

    /// <summary>
    /// Returns the rows regrouped by PickSessionStatsUnit.GroupByUnit rather than the raw UnitStats
    /// array, built into a new array on each call.
    /// </summary>
    public ISessionStatsUnit[] GetUnits() =>
        PickSessionStatsUnit.GroupByUnit(this.UnitStats).ToArray();

    public int WorkerCount { get; private set; }
    public DateTimeOffset StartTime { get; private set; }
    public DateTimeOffset? DeclaredStartTime { get; private set; }
    public DateTimeOffset? DeclaredFinishTime { get; private set; }
    public DateTimeOffset? FinishTime { get; private set; }
    public bool IsOngoing { get; private set; }

    public string PayCalculator { get; private set; }
    public WorkSourceTable Table { get; private set; }

    /// <summary>
    /// This is gross weight including rubbish, and KgsPicked below subtracts RubbishKgs. For
    /// example, units of 100 and 50 kg with 10 rubbish kg give 150 here and 140 net.
    /// </summary>
    [ProtoIgnore]
    [JsonIgnore]
    public decimal TotalKgsPicked => this.UnitStats.Sum(a => a.KgsPicked);

    [ProtoIgnore]
    [JsonIgnore]
    public decimal KgsPicked => TotalKgsPicked - RubbishKgs;

    /// <summary>
    /// Sums RubbishKgs over all units, not only the units flagged IsRubbish.
    /// </summary>
    [ProtoIgnore]
    [JsonIgnore]
    public decimal RubbishKgs => this.UnitStats.Sum(a => a.RubbishKgs);

    [ProtoIgnore]
    [JsonIgnore]
    public decimal TotalOuterCount => this.UnitStats.Sum(a => a.OuterCount);

    [ProtoIgnore]
    [JsonIgnore]
    public decimal OuterCount => TotalOuterCount - RubbishOuterCount;

    /// <summary>
    /// Unlike RubbishKgs, this counts outers only from units flagged IsRubbish, and OuterCount then
    /// removes them from the total.
    /// </summary>
    [ProtoIgnore]
    [JsonIgnore]
    public decimal RubbishOuterCount =>
        this.UnitStats.Where(a => a.IsRubbish).Sum(a => a.OuterCount);

    [ProtoIgnore]
    [JsonIgnore]
    public decimal InnerCount => this.UnitStats.Sum(a => a.InnerCount);

    /// <summary>
    /// Cost is divided by gross weight including rubbish, while OuterRate uses the net outer count.
    /// When nothing was weighed the rate is null rather than a divide by zero; Cost 300 over 150 kg
    /// gives 2.
    /// </summary>
    [ProtoIgnore]
    [JsonIgnore]
    public decimal? KgRate => TotalKgsPicked == 0 ? null : Cost / TotalKgsPicked;

    [ProtoIgnore]
    [JsonIgnore]
    public decimal? OuterRate => OuterCount == 0 ? null : Cost / OuterCount;

    [ProtoIgnore]
    [JsonIgnore]
    public decimal? InnerRate => InnerCount == 0 ? null : Cost / InnerCount;

    /// <summary>
    /// The nullable Sum skips units whose Cost is null, so unpriced units add nothing, and an empty
    /// array gives 0.
    /// </summary>
    [ProtoIgnore]
    [JsonIgnore]
    public decimal? Cost => this.UnitStats.Sum(a => a.Cost);

    /// <summary>
    /// True only when every unit has a rate. An empty UnitStats counts as approved, because All is
    /// true on an empty sequence.
    /// </summary>
    [ProtoIgnore]
    [JsonIgnore]
    public bool Approved => this.UnitStats.All(a => a.Rate.HasValue);

    /// <summary>
    /// Picks the outer container name whose units carry the most total kg. OrderByDescending is
    /// stable, so on a tie the name met first in UnitStats wins, and with no units the result is
    /// null.
    /// </summary>
    [ProtoIgnore]
    [JsonIgnore]
    public string HeaviestOuterName =>
        this
            .UnitStats.GroupBy(u => u.OuterContainerName)
            .OrderByDescending(g => g.Sum(a => a.KgsPicked))
            .Select(g => new { Key = g.Key, Value = g.Sum(a => a.KgsPicked) })
            .FirstOrDefault()
            ?.Key;

    /// <summary>
    /// Uses the same selection as HeaviestOuterName, keyed on the inner container name.
    /// </summary>
    [ProtoIgnore]
    [JsonIgnore]
    public string HeaviestInnerName =>
        this
            .UnitStats.GroupBy(u => u.InnerContainerName)
            .OrderByDescending(g => g.Sum(a => a.KgsPicked))
            .Select(g => new { Key = g.Key, Value = g.Sum(a => a.KgsPicked) })
            .FirstOrDefault()
            ?.Key;

    [ProtoIgnore]
    [JsonIgnore]
    public string SessionDescription
    {
        get
        {
            // This keeps the activity from appearing twice in the label. A title that already
            // contains the activity name is used alone, and an activity name that contains the
            // title replaces it. Otherwise both are joined, so title Morning with activity Picking
            // gives Morning Picking.
            var name = SessionTitle;
            if (name == null)
                return ActivityName ?? "";
            if (name.Contains(this.ActivityName))
                return name;
            if (this.ActivityName.Contains(name))
                return this.ActivityName;
            return SessionTitle + " " + ActivityName;
        }
    }

    /// <summary>
    /// Chooses the variant whose units cost the most in total, not the one with the largest
    /// quantity, and gives null when there are no units.
    /// </summary>
    [ProtoIgnore]
    [JsonIgnore]
    public string PayableVariantName =>
        this
            .UnitStats.GroupBy(u => u.PayableVariantName)
            .OrderByDescending(g => g.Sum(a => a.Cost))
            .Select(g => new { Key = g.Key, Value = g.Sum(a => a.PayableQty) })
            .FirstOrDefault()
            ?.Key;

    [ProtoIgnore]
    [JsonIgnore]
    public string PayableVariantNamePlural => PunnetType.Pluralise(PayableVariantName);

    [ProtoIgnore]
    [JsonIgnore]
    public decimal PayableQty
    {
        get
        {
            // The chosen variant is read once, then payable quantity is summed only for units of
            // that variant, so other variants are left out.
            var payableVariantName = PayableVariantName;
            return this.UnitStats.Where(u => u.PayableVariantName == payableVariantName)
                .Sum(a => a.PayableQty);
        }
    }

    /// <summary>
    /// Carries only the fields that identify the session, which GetKey turns into the cache key.
    /// </summary>
    public WorkSessionVars GetVars() =>
        new WorkSessionVars(
            SessionId,
            SessionTitle,
            WorkDate,
            DivisionCode,
            LocationId,
            ActivityId,
            Table
        );

    public double GetLunch() => this.lunchHours;

    public void SetLunch(double lunchHours) => this.lunchHours = lunchHours;

    /// <summary>
    /// Fields left null in the event keep their current values, and IsOngoing is not changed.
    /// </summary>
    public void Apply(SessionTimeSetEvent msg)
    {
        if (msg.StartTime is DateTime startTime)
        {
            // The event holds a plain DateTime, so it takes the offset of the existing StartTime
            // and is not converted.
            var combinedStart = new DateTimeOffset(startTime, offset: StartTime.Offset);
            StartTime = combinedStart;
            DeclaredStartTime = combinedStart;
        }

        if (msg.FinishTime is DateTime finishTime)
            DeclaredFinishTime = FinishTime = new DateTimeOffset(finishTime, StartTime.Offset);

        if (msg.LunchTime is double lunchTime)
            this.lunchHours = lunchTime;
    }

    /// <summary>
    /// Groups sessions by day, session and place, and every group gets the unit stats merged
    /// across its own sessions only. Contractor is cleared because the groups can
    /// mix contractors. Lunch hours are not carried over.
    /// </summary>
    public static IEnumerable<PickSession> GetDailySessions(IEnumerable<PickSession> sessionStats)
    {
        // Descriptive fields, PayCalculator and Table come from the first session of each group.
        // Worker counts are added, start is the earliest and finish the latest, and nullable Min
        // and Max ignore nulls. The merged session is ongoing if any member is.
        return sessionStats
            .GroupBy(ss =>
                new
                {
                    ss.WorkDate,
                    ss.SessionId,
                    ss.DivisionCode,
                    ss.LocationId,
                    ss.ActivityId,
                }
            )
            .Select(g => new PickSession(
                g.First().SessionId,
                g.First().SessionTitle,
                g.Key.WorkDate,
                g.First().DivisionCode,
                g.First().DivisionName,
                g.First().LocationId,
                g.First().LocationName,
                g.First().ActivityId,
                g.First().ActivityName,
                null,
                null,
                PickSessionStatsUnit.GroupByUnitDetail(g.SelectMany(a => a.UnitStats).ToArray()).ToArray(),
                g.Sum(a => a.WorkerCount),
                g.Min(a => a.StartTime),
                g.Max(a => a.FinishTime),
                g.Any(a => a.IsOngoing),
                g.First().PayCalculator,
                g.First().Table,
                g.Max(a => a.DeclaredFinishTime),
                g.Min(a => a.DeclaredStartTime)
            ));
    }

    /// <summary>
    /// The daily prefix and every session key begin with this string.
    /// </summary>
    public static string GetKeyPrefix(string orgCode) => orgCode + ":PickSession:";

    /// <summary>
    /// Appends the work date as eight digits, year then month then day, with no separator.
    /// </summary>
    public static string GetKeyPrefix(string orgCode, DateTime workDate) =>
        $"{GetKeyPrefix(orgCode)}{workDate:yyyyMMdd}";

    public static string GetKey(string orgCode, WorkSessionVars vars)
    {
        var prefix = GetKeyPrefix(orgCode, vars.WorkDate);
        // A session with an id is keyed on the id alone, so SessionId 42 gives prefix-42. Without
        // an id, division, location and activity identify it instead.
        return vars.SessionId == null
            ? $"{prefix}-{vars.DivisionCode}-{vars.LocationId}-{vars.ActivityId}"
            : $"{prefix}-{vars.SessionId}";
    }

    /// <summary>
    /// All three of these options return the same ShortSessionRead settings.
    /// </summary>
    public static FusionCacheEntryOptions StableOldCacheOptions =>
        FusionCacheIntent.ShortSessionRead();

    public static FusionCacheEntryOptions CurrentPayrollWindowCacheOptions =>
        FusionCacheIntent.ShortSessionRead();

    public static FusionCacheEntryOptions CurrentDayCacheOptions =>
        FusionCacheIntent.ShortSessionRead();
}
