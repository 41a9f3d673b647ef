/*
 * Splits each picker's pay record into per-block hours and cost, then totals those across workers
 * by block. GetBlockCosts walks a picker's events in time order and charges each event's gap since
 * the previous event to that event's block. It prices each event by piece rate or by hourly rate,
 * and takes the lunch break off the longest gap. GetAllBlockCosts groups the per-worker results by
 * BlockId.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Yummy.Picking;
using Yummy.Performance;

namespace Yummy.Agronomy
{
    public static class PerfWorkerPayExtention
    {
        public static IEnumerable<BlockCostCounter> GetAllBlockCosts(IEnumerable<PerfWorkerPay> pwps)
        {
            // The count is the number of per-worker counters merged, which is how many pay records
            // touched the block, because each counter starts at 1 and is never raised.
            return pwps.SelectMany(pp => pp.GetBlockCosts()).GroupBy(c => c.BlockId).Select(g => new BlockCostCounter(g.Key,
                g.Sum(a => a.Hours), g.Sum(a => a.Cost), g.Count())).ToList();
        }

        /// <summary>
        ///     block cost methods here
        /// </summary>
        public static IEnumerable<BlockCostCounter> GetBlockCosts(this PerfWorkerPay pp)
        {
            var p = pp.Perf as PerfPicker;
            var w = pp.Perf;
            var res = new Dictionary<int, BlockCostCounter>();

            // Only picker performances produce costs; any other kind gives an empty result.
            if (p is null) return res.Values;
            var events = p.Events.OrderBy(e => e.RecordedAt).ToList();

            var startTime = ((IPerfWorker)p).GetStartTime();
            var lunchI = -1;
            decimal maxGap = 0;
            decimal gap;
            for (var i = 0; i < events.Count; i++)
            {
                var bc = events[i].BlockId;

                // calculate the gap
                if (i == 0)
                    gap = startTime is not null
                        ? (decimal)(events[i].RecordedAt - startTime.Value).TotalHours
                        : .5M;
                else
                {
                    // Only gaps after the first event can become the lunch gap, and the strict
                    // comparison keeps the earliest of several equal largest gaps. The first
                    // event's gap runs from the start time, or is half an hour when there is no
                    // start time.
                    gap = (decimal)(events[i].RecordedAt - events[i - 1].RecordedAt).TotalHours;
                    if (maxGap < gap)
                    {
                        maxGap = gap;
                        lunchI = i;
                    }
                }

                decimal cost;
                if (pp.AboveHourly)
                {
                    // Looks up the work unit matching the event's unit name; with no match the
                    // event's cost is zero.
                    var wu = p.WorkUnits.FirstOrDefault(u => u.UnitName == events[i].UnitName);
                    // PayBy 1 pays by outer count, 2 by inner count, and 0 or any other value by
                    // kilograms.
                    var base_ = (wu?.PayBy ?? 0) switch
                    {
                        0 => events[i].KgsPicked,
                        1 => events[i].OuterCount,
                        2 => events[i].InnerCount,
                        _ => events[i].KgsPicked
                    };

                    cost = (base_ * wu?.Rate) ?? 0;
                }
                else
                {
                    cost = gap * p.PayRateHourly;
                }

                if (res.TryGetValue(bc, out var bcct))
                {
                    bcct.Cost += cost;
                    bcct.Hours += gap;
                }
                else
                {
                    // Each block's counter starts with a count of 1, and later events on the same
                    // block do not raise it.
                    res.Add(bc, new BlockCostCounter(bc, gap, cost, 1));
                }
            }

            // Takes lunch, in hours, off the block of the event that ends the longest gap, and
            // takes its cost off only when pay is hourly. Example: start 7:00 and events at 8:00,
            // 9:00 and 12:30 give gaps of 1, 1 and 3.5; with LunchTime 0.5, the 12:30 event's
            // block loses 0.5 hours. With one event or none, maxGap stays 0, so nothing is
            // deducted.
            if (w.LunchTime > 0 && maxGap > w.LunchTime)
            {
                var b = events[lunchI].BlockId;
                res[b].Hours -= w.LunchTime;
                if (!pp.AboveHourly)
                    res[b].Cost -= w.LunchTime * p.PayRateHourly;
            }

            return res.Values;
        }
    }
}
