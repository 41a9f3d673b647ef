/*
 * Flattens picker performance data into one display row per picking event. Each row joins the
 * event with the block list (by BlockId, for block and cultivar names) and with the unit list (by
 * UnitName, for outer and inner variant names). The first match is used, and a missing match
 * leaves those names null. The collection overload runs each picker through the single-picker
 * overload and materialises the result.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Yummy.Agronomy;
using Yummy.List;
using Yummy.Picking;

namespace Yummy.Agronomy
{
    public record HistoryRecordDisplay(
        int RecordId,
        DateTime PickedAt,
        int EmployeeId,
        string EmployeeName,
        int BlockId,
        string BlockName,
        string CultivarName,
        int ContractorId,
        string ContractorName,
        string StationName,
        string UnitName,
        string UnitDetail,
        decimal KgsPicked,
        decimal OuterCount,
        decimal InnerCount,
        string OuterName,
        string InnerName
        )
    {

        public static IEnumerable<HistoryRecordDisplay> FromPerformance(
            IEnumerable<PerfPicker> pickers,
            IEnumerable<BlockDisplayVM> blocks,
            IEnumerable<Performance.ISessionStatsUnit> units
            )
        {
            // ToList enumerates every picker's lazy event sequence once, so callers get a list
            // rather than a query that reruns the lookups.
            return pickers.SelectMany(p => FromPerformance(p, blocks, units)).ToList();
        }


        public static IEnumerable<HistoryRecordDisplay> FromPerformance(
            PerfPicker picker,
            IEnumerable<BlockDisplayVM> blocks,
            IEnumerable<Performance.ISessionStatsUnit> units
            )
        {
            // Employee and contractor fields come from the picker, with ContractorName taken from
            // EmployerName. Block and unit lookups scan their lists twice per event, once for each
            // name.
            return picker.Events.Select(e =>
            new HistoryRecordDisplay(
                RecordId: e.RecordId,
                PickedAt: e.RecordedAt,
                EmployeeId: picker.EmployeeId,
                EmployeeName: picker.EmployeeName,
                BlockId: e.BlockId,
                BlockName: blocks.FirstOrDefault(b => b.BlockId == e.BlockId)?.BlockName,
                CultivarName: blocks.FirstOrDefault(b => b.BlockId == e.BlockId)?.CultivarName,
                ContractorId: picker.ContractorId,
                ContractorName: picker.EmployerName,
                StationName: e.StationName,
                UnitName: e.UnitName,
                UnitDetail: e.UnitDetail,
                KgsPicked: e.KgsPicked,
                OuterCount: e.OuterCount,
                InnerCount: e.InnerCount,
                OuterName: units.FirstOrDefault(u => u.UnitName == e.UnitName)?.OuterVariantName,
                InnerName: units.FirstOrDefault(u => u.UnitName == e.UnitName)?.InnerVariantName
            ));
        }
    }
}
