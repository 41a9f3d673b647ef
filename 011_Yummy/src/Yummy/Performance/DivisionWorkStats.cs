using System.Collections.Generic;
using System.Linq;

namespace Yummy.Performance
{
    /// <summary>
    /// Aggregated work and cost stats for one division within an activity over a period.
    /// Built from a sequence of PerfSessions.
    /// </summary>
    public record DivisionWorkStats(
        string DivisionCode,
        string DivisionName,
        string ActivityName,
        int    TotalWorkerCount,
        int    SessionCount,
        decimal AverageSessionWorkerCount,
        decimal SumOfAllWorkerHours,
        decimal SumOfShiftHours,
        decimal TotalCost,
        decimal TopUp,
        UnitTotal[] UnitTotals)
    {
        /// <summary>Average shift length in hours across all sessions.</summary>
        public decimal AverageShiftLength =>
            SumOfShiftHours / SessionCount;

        /// <summary>
        /// Cost per payable unit — TotalCost divided by total PayableQty across all UnitTotals.
        /// Shape varies by unit (e.g. some are per 100 punnets, others per tray),
        /// so this is a rough indicator, not a strict comparison.
        /// Null when no units were produced.
        /// </summary>
        public decimal? UnitCost =>
            UnitTotals.Sum(u => u.PayableQty) != 0
                ? TotalCost / UnitTotals.Sum(u => u.PayableQty)
                : null;

        /// <summary>
        /// False when multiple unit types were performed across the period —
        /// meaning the summed UnitCost is a blend of different per-unit rates and should be
        /// displayed with a warning rather than as a definitive cost comparison.
        /// </summary>
        public bool UnitCostMakesSense =>
            UnitTotals.Select(u => u.PayableVariantName).Distinct().Count() == 1;

        /// <summary>
        /// One record per division code, name and activity, so SessionCount is at least 1 and
        /// AverageShiftLength never divides by zero. TotalWorkerCount counts each EmployeeId once
        /// across all sessions. AverageSessionWorkerCount counts workers per session (4, 5 and 6
        /// give 5). A session's shift length is the mean of its workers' hours (8 and 6 give 7).
        /// Every session needs at least one worker, since Average over none throws.
        /// </summary>
        public static IEnumerable<DivisionWorkStats> FromSessions(IEnumerable<PerfSession> sessions) =>
            sessions
                .GroupBy(s => new { s.DivisionCode, s.DivisionName, s.ActivityName })
                .Select(g => new DivisionWorkStats(
                    DivisionCode: g.Key.DivisionCode,
                    DivisionName: g.Key.DivisionName,
                    ActivityName: g.Key.ActivityName,

                    TotalWorkerCount: g
                        .SelectMany(a => a.PerfWorkers)
                        .Select(a => a.Perf.EmployeeId)
                        .Distinct()
                        .Count(),   // distinct workers across the period
                    SessionCount: g.Count(),
                    AverageSessionWorkerCount: (decimal)g.Average(a => a.PerfWorkers.Count()),

                    SumOfAllWorkerHours: (decimal)g.Sum(s => s.PerfWorkers.Sum(w => w.Perf.HoursWorked)),
                    SumOfShiftHours: (decimal)g.Sum(s => s.PerfWorkers.Average(w => w.Perf.HoursWorked)),

                    TotalCost: g.Sum(s => s.PerfWorkers.Sum(w => w.Pay)),
                    TopUp: g.Sum(s => s.TopUp),

                    // Group PayableWorkUnits across all workers in all sessions by unit + variant,
                    // so RS (defined by variant) and its pay variants (tray / punnet) stay linked.
                    UnitTotals: g
                        .SelectMany(s => s.PerfWorkers.SelectMany(w => w.Perf.WorkUnits))
                        .GroupBy(a => new { a.UnitName, UnitDetail = a.UnitName, a.PayableVariantName })
                        .Select(ug =>
                        {
                            // PayById 0 sums into Kgs, 1 into OuterCount and 2 into InnerCount.
                            // Only the first variant of each kind per work unit counts, and a
                            // missing one adds 0. Names come from the group's first work unit,
                            // falling back to "tray" and "punnet".
                            return new UnitTotal(
                                UnitName: ug.Key.UnitName,
                                UnitDetail: ug.Key.UnitDetail,
                                PayableVariantName: ug.Key.PayableVariantName,
                                PayableQty: ug.Sum(x => x.PayableQty),
                                Kgs: ug.Sum(x => x.PayVariants
                                    .FirstOrDefault(v => v.PayById == 0)?.Quantity ?? 0),
                                OuterCount: ug.Sum(x => x.PayVariants
                                    .FirstOrDefault(v => v.PayById == 1)?.Quantity ?? 0),
                                OuterName: ug.Select(x => x.PayVariants
                                    .FirstOrDefault(v => v.PayById == 1)?.Name).FirstOrDefault() ?? "tray",
                                InnerCount: ug.Sum(x => x.PayVariants
                                    .FirstOrDefault(v => v.PayById == 2)?.Quantity ?? 0),
                                InnerName: ug.Select(x => x.PayVariants
                                    .FirstOrDefault(v => v.PayById == 2)?.Name).FirstOrDefault() ?? "punnet"
                                );
                        })
                        .ToArray()));

        /// <summary>
        /// A TopUp total of zero or below reports no top-up.
        /// </summary>
        public bool HasTopUp => TopUp > 0;
    }
}
