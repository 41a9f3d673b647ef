/*
 * Flattens packer performance data into display rows, one per waste record, copying each packer's
 * employee and contractor details onto every row built from its WasteRecords.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Yummy.Performance;

namespace Yummy.Packing;

public record PackWasteHistoryDisplay(int RecordId, DateTime RecordedAt, int EmployeeId, string EmployeeName, int ContractorId, string ContractorName, string StationName, decimal ContainerCount, float NetWeight, float EmptyWeight)
{
    /// <summary>
    /// ToList runs the whole projection at call time; packers with no waste records add no rows.
    /// </summary>
    public static IEnumerable<PackWasteHistoryDisplay> FromPerformance(IEnumerable<PerfPacker> packers) => 
        packers.SelectMany(p => FromPerformance(p)).ToList();

    /// <summary>
    /// The contractor name comes from the packer's EmployerName, and this overload stays lazy until
    /// it is enumerated.
    /// </summary>
    public static IEnumerable<PackWasteHistoryDisplay> FromPerformance(PerfPacker packer) =>
        packer.WasteRecords.Select(w => new PackWasteHistoryDisplay(
            w.PackWasteId, w.WeighedAt, packer.EmployeeId, packer.EmployeeName, packer.ContractorId, packer.EmployerName, 
            w.StationName, w.ContainerCount, w.NetWeight, w.EmptyWeight
        ));
}
