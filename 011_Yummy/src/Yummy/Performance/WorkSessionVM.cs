/*
 * Combines the per-contractor statistics for one piece of work into a single session view,
 * implementing the same full-stats interface as each contractor. Identity fields come from the
 * first contractor, counts and weights are summed, and start and finish times are the earliest and
 * latest across contractors unless a declared or refined value applies. Per-unit figures are
 * merged into unit view models that are built on first use and then kept. Apply pushes time events
 * down to every contractor and clears the matching refined time, so call RefineBoundaries again
 * afterwards if evidence-based times are still wanted.
 */
namespace Yummy.Performance;

using Humanizer;
using Yummy.List;
using Yummy.Packing;
using Yummy.Picking;
using Yummy.Work;
using System.Linq;
using System;
using Yummy.Payroll;

public class WorkSessionVM : IFullSessionStats {
    private IEnumerable<ISessionStats> contractorStats;
    /// <summary>
    /// Built lazily by createUnits and reused after that, including after Apply.
    /// </summary>
    WorkSessionUnitVM[] unitStats;

    /// <summary>
    /// Set only by RefineBoundaries and cleared by Apply; StartTime and FinishTime read them in
    /// preference to the contractor figures.
    /// </summary>
    DateTimeOffset? refinedStartTime;
    DateTimeOffset? refinedFinishTime;
    private double lunchHours;

    public WorkSessionVM(IEnumerable<ISessionStats> contractorStats) {
        this.contractorStats = contractorStats;

        // Every First() below depends on this check, so an empty list fails here rather than on a
        // later property read.
        if (contractorStats.Count()==0) {
            throw new ArgumentException("can't use an empty list");
        }
    }

    public IEnumerable<ISessionStats> ContractorSessions => contractorStats;

    public WorkSessionUnitVM[]? UnitVMs {
        get {
            return createUnits();
        }
    }

    public int? SessionId => contractorStats.First().SessionId;
    public string? SessionTitle => contractorStats.First().SessionTitle;
    public DateTime WorkDate => contractorStats.First().WorkDate;
    public string DivisionCode => contractorStats.First().DivisionCode;
    public string DivisionName => contractorStats.First().DivisionName;
    public int LocationId => contractorStats.First().LocationId;
    public string LocationName => contractorStats.First().LocationName;
    public int ActivityId => contractorStats.First().ActivityId;
    public string ActivityName => contractorStats.First().ActivityName;
    /// <summary>
    /// A merged session can span several contractors, so there is no single contractor to report.
    /// </summary>
    public int? ContractorId => null;
    public string? ContractorName => null;

    public ISessionStatsUnit[]? GetUnits() {
        var units = createUnits();
        return units;
    }

    /// <summary>
    /// Summed across contractors; for example, three contractors with 4, 6 and 2 workers give 12.
    /// </summary>
    public int WorkerCount => contractorStats.Sum(a => a.WorkerCount);

    /// <summary>
    /// Min skips null values, so this is null only when no contractor declared a start.
    /// </summary>
    public DateTimeOffset? DeclaredStartTime => contractorStats.Min(a => a.DeclaredStartTime);

    private WorkSessionUnitVM[] createUnits() {
        if (unitStats==null) {
            // Pools every contractor's units and merges same-unit rows through GroupByUnit before
            // wrapping each group in a view model.
            var workUnits = contractorStats.SelectMany(a => a.GetUnits()).GroupByUnit();
            this.unitStats = workUnits.Select(a => new WorkSessionUnitVM(a)).ToArray();
        }

        return unitStats;
    }

    public decimal? Cost => 0;

    /// <summary>
    /// A declared start wins, then a refined start, then the earliest contractor start.
    /// </summary>
    public DateTimeOffset StartTime => DeclaredStartTime ?? refinedStartTime ?? contractorStats.Min(a => a.StartTime);

    public DateTimeOffset? DeclaredFinishTime => contractorStats.Max(a => a.DeclaredFinishTime);
    /// <summary>
    /// There is no declared term here; RefineBoundaries folds DeclaredFinishTime into
    /// refinedFinishTime instead.
    /// </summary>
    public DateTimeOffset? FinishTime => refinedFinishTime ?? contractorStats.Max(a => a.FinishTime);

    public bool IsOngoing => contractorStats.Any(a => a.IsOngoing);
    public string? PayCalculator => contractorStats.First().PayCalculator;

    public WorkSourceTable Table {
        // Picks the table used by the most contractors; on a tie the group met first wins, because
        // OrderByDescending keeps the original order.
        get => contractorStats.GroupBy(a => a.Table).OrderByDescending(a => a.Count()).First().Key;
    }


    /// <summary>
    /// True only when every unit has a rate, which includes the case where there are no units.
    /// </summary>
    public bool Approved => UnitVMs.All(a => a.Rate != null);

    public string? PayableVariantName {
        get {
            // Picks the variant whose units carry the largest total Cost; for example, groups
            // costing 120 and 80 give the 120 group's name.
            return UnitVMs
                .GroupBy(u => u.PayableVariantName)
                .OrderByDescending(g => g.Sum(a => a.Cost))
                .Select(g => new {
                    Name = g.Key,
                    Qty = g.Sum(a => a.PayableQty)
                })
                .FirstOrDefault()?.Name;
        }
    }

    public string? PayableVariantNamePlural => PunnetType.Pluralise(PayableVariantName);

    public decimal PayableQty {
        get {
            // Read once so that each unit is compared against the same top variant.
            var top = PayableVariantName;
            return UnitVMs
                .Where(u => u.PayableVariantName == top)
                .Sum(a => a.PayableQty);
        }
    }

    /// <summary>
    /// With title "Morning" and activity "Picking" this gives "Morning Picking"; without a title it
    /// is just the activity name.
    /// </summary>
    public string? SessionDescription => SessionTitle != null ? SessionTitle + " " + ActivityName : ActivityName ?? "";

    public decimal? Kgs {
        get {
            // Adds picked kilograms from pick sessions to packed kilograms from pack sessions;
            // other session types add nothing.
            var kgsPicked = ContractorSessions.Where(a => a is PickSession).Cast<PickSession>().Sum(p => p.KgsPicked) 
            + ContractorSessions.Where(a => a is PackSession).Cast<PackSession>().Sum(p => p.KgsPacked);

            // A zero total is returned as null, so a session with no weight shows no value instead
            // of 0.
            if (kgsPicked == 0) {
                return null;
            }

            return kgsPicked;
        }
    }

    public decimal? OuterCount {
        get {
            var kgsPicked = ContractorSessions.Where(a => a is PickSession).Cast<PickSession>().Sum(p => p.OuterCount)
            + ContractorSessions.Where(a => a is PackSession).Cast<PackSession>().Sum(p => p.OuterCount);

            if (kgsPicked == 0) {
                return null;
            }

            return kgsPicked;
        }
    }

    public decimal? InnerCount {
        get {
            var kgsPicked = ContractorSessions.Where(a => a is PickSession).Cast<PickSession>().Sum(p => p.InnerCount)
            + ContractorSessions.Where(a => a is PackSession).Cast<PackSession>().Sum(p => p.InnerCount);

            if (kgsPicked == 0) {
                return null;
            }

            return kgsPicked;
        }
    }

    public decimal? RubbishKgs {
        get {
            // Only pick sessions carry rubbish weight, and a zero total becomes null.
            var rubbishWeight = ContractorSessions.Where(a => a is PickSession).Cast<PickSession>().Sum(p => p.RubbishKgs);
            if (rubbishWeight == 0) {
                return null;
            }
            return rubbishWeight;
        }
    }

    public string? HeaviestOuterName {
        get {
            string? name = null;

            // The type of the first contractor session decides which set of sessions is looked at;
            // sessions of the other type are left out.
            if (ContractorSessions.FirstOrDefault() is PickSession) {
                // Groups by outer name and keeps the name whose sessions have the highest total
                // Cost.
                name = ContractorSessions.Where(a => a is PickSession).Cast<PickSession>().ToList()
                    .GroupBy(cs => cs.HeaviestOuterName)
                    .OrderByDescending(g => g.Sum(a => a.Cost))
                    .FirstOrDefault()?.Key;
            }
            else if (ContractorSessions.FirstOrDefault() is PackSession) {
                name = ContractorSessions.Where(a => a is PackSession).Cast<PackSession>().ToList()
                    .GroupBy(cs => cs.HeaviestOuterName)
                    .OrderByDescending(g => g.Sum(a => a.Cost))
                    .FirstOrDefault()?.Key;
            }

            return name;

        }
    }

    public string? HeaviestInnerName {
        get {
            string? name = null;

            // Same approach as HeaviestOuterName, applied to the inner name.
            if (ContractorSessions.FirstOrDefault() is PickSession) {
                name = ContractorSessions.Where(a => a is PickSession).Cast<PickSession>().ToList()
                    .GroupBy(cs => cs.HeaviestInnerName)
                    .OrderByDescending(g => g.Sum(a => a.Cost))
                    .FirstOrDefault()?.Key;
            }
            else if (ContractorSessions.FirstOrDefault() is PackSession) {
                name = ContractorSessions.Where(a => a is PackSession).Cast<PackSession>().ToList()
                    .GroupBy(cs => cs.HeaviestInnerName)
                    .OrderByDescending(g => g.Sum(a => a.Cost))
                    .FirstOrDefault()?.Key;
            }

            return name;

        }
    }

    public UnitRate[] GetRates() {
        return UnitVMs
            .OrderBy(a => a.UnitName)
            .Select(a => new UnitRate(
                a.UnitName,
                a.Rate,
                a.PayBy))
            .ToArray();
    }

    public UnitPayRate[] GetApprovedRates() {
        // Units without a rate are dropped, so the Where guarantees a value for the Rate! read
        // that follows.
        return UnitVMs
            .OrderBy(a => a.UnitName)
            .Where(a => a.Rate.HasValue)
            .Select(a => new UnitPayRate(
                a.UnitName,
                a.Rate!.Value,
                a.PayBy))
            .ToArray();
    }

    /// <summary>
    /// Pairs each unit name with its Cost, in unit-name order.
    /// </summary>
    public (string variantName, decimal)[] GetRatios() {
        return UnitVMs
            .OrderBy(a => a.UnitName)
            .Select(a => (a.UnitName, a.Cost))
            .ToArray();
    }

    /// <summary>
    /// Unit names joined in sorted order; for example, units "Small" and "Large" give
    /// "Large-Small".
    /// </summary>
    public string GetRatiosKey() {
        return string.Join("-", UnitVMs
            .OrderBy(a => a.UnitName)
            .Select(a => (a.UnitName))
            .ToArray());
    }

    public void RecalculateRatios() {
        var max = UnitVMs.Max(a => a.Rate);
    }

    public WorkSessionVars GetVars() {
        return new WorkSessionVars(SessionId, SessionTitle, WorkDate, DivisionCode, LocationId, ActivityId, Table);
    }

    public static IEnumerable<WorkSessionVM> GetDailySessions(IEnumerable<ISessionStats> sessionStats) {
        // Groups by date, session, division, location and activity; each group has at least one
        // member, so the constructor check passes.
        return sessionStats
            .GroupBy(ss => (ss.WorkDate, ss.SessionId, ss.DivisionCode, ss.LocationId, ss.ActivityId))
            .Select(g => new WorkSessionVM(g.ToList()));
    }

    public IEnumerable<WorkSessionVM> GetPeriodSessions(IEnumerable<ISessionStats> sessionStats) {
        // Leaves out date and session, so one view model covers the same division, location and
        // activity over the whole input.
        return sessionStats
            .GroupBy(ss => (ss.DivisionCode, ss.LocationId, ss.ActivityId))
            .Select(g => new WorkSessionVM(g.ToList()));
    }

    public static string GetMainVariantName(IEnumerable<WorkSessionVM> sessions) {
        // Returns "unit" for null or empty input; otherwise the name of the variant with the
        // highest summed Cost is lower-cased, and a null name gives "unit".
        if (sessions == null || sessions.Count() == 0)
            return "unit";

        var mainCombo = sessions
            .GroupBy(p => p.PayableVariantName)
            .OrderByDescending(g => g.Sum(a => a.Cost))
            .Select(g => new {
                VariantName = g.Key
            })
            .FirstOrDefault();

        return (mainCombo?.VariantName ?? "Unit").ToLower();
    }

    public static string GetMainOuterName(IEnumerable<WorkSessionVM> sessions) {
        // Returns "Tray" unchanged for null or empty input; otherwise the result is lower-cased,
        // so a null winning name gives "tray".
        if (sessions == null || sessions.Count() == 0)
            return "Tray";

        var mainCombo = sessions
            .GroupBy(p => p.HeaviestOuterName)
            .OrderByDescending(g => g.Sum(a => a.Cost))
            .Select(g => new {
                VariantName = g.Key
            })
            .FirstOrDefault();

        return (mainCombo?.VariantName ?? "Tray").ToLower();
    }
    public static string GetMainInnerName(IEnumerable<WorkSessionVM> sessions) {
        // Returns "Punnet" unchanged for null or empty input; otherwise the result is lower-cased,
        // so a null winning name gives "punnet".
        if (sessions == null || sessions.Count() == 0)
            return "Punnet";

        var mainCombo = sessions
            .GroupBy(p => p.HeaviestInnerName)
            .OrderByDescending(g => g.Sum(a => a.Cost))
            .Select(g => new {
                VariantName = g.Key
            })
            .FirstOrDefault();

        return (mainCombo?.VariantName ?? "Punnet").ToLower();
    }

    public void Apply(SessionTimeSetEvent msg) {
        // Each contractor takes the event first, so the contractor-based fallbacks for StartTime
        // and FinishTime reflect the new times.
        foreach (var cs in contractorStats) {
            cs.Apply(msg);
        }

        // Clearing the refined value lets the declared or contractor time from the event show
        // through until RefineBoundaries runs again.
        if (msg.StartTime != null) {
            this.refinedStartTime = null;
        }

        if (msg.FinishTime != null) {
            this.refinedFinishTime = null;
        }

        // A message without a lunch time keeps the current value.
        lunchHours = msg.LunchTime ?? lunchHours;
    }

    /// <summary>
    /// this takes the materialised start & finish time for the group of work and
    /// refines the start and finish times according to evidence
    /// </summary>
    public void RefineBoundaries(Talredex.Work.Sessions.SessionEvidenceSnapshot evidence, bool materialisedStartIsCredible = true) {
        // The earliest contractor start and the latest contractor finish are the materialised
        // bounds passed to the selector.
        ArgumentNullException.ThrowIfNull(evidence);

        var contractorMinStart = contractorStats.Min(a => a.StartTime);
        var contractorMaxFinish = contractorStats.Max(a => a.FinishTime);

        // A declared start wins; otherwise the selector weighs the materialised start against
        // first presence, and a null result falls back to the contractor minimum.
        this.refinedStartTime = DeclaredStartTime
            ?? Talredex.Work.Sessions.WorkSessionBoundarySelector.SelectStart(
                contractorMinStart,
                evidence.FirstPresenceAt,
                materialisedStartIsCredible)
            ?? contractorMinStart;

        // A declared finish wins; otherwise the finish is chosen from the contractor maximum and
        // the last time-finish evidence, and that result is then weighed against the last work
        // event.
        this.refinedFinishTime = DeclaredFinishTime
            ?? Talredex.Work.Sessions.WorkSessionBoundarySelector.SelectFinish(
                   Talredex.Work.Sessions.WorkSessionBoundarySelector.SelectFinish(contractorMaxFinish, evidence.LastTimeFinishAt),
                   evidence.LastWorkEventAt);
    }

    public double GetLunch() => lunchHours;
    /// <summary>
    /// Overwrites the lunch hours directly, without the null handling that Apply uses.
    /// </summary>
    public void SetLunch(double lunchHours) {
        this.lunchHours = lunchHours;
    }
}
