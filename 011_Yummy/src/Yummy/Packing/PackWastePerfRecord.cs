using System;

namespace Yummy.Packing;

/// <summary>
/// Performance record DTO for pack waste (used in performance tracking).
/// This is a simplified version used in the PerfPacker context.
/// </summary>
/// <param name="PackWasteId">Unique identifier for the waste record</param>
/// <param name="EmployeeId">Employee who recorded the waste</param>
/// <param name="WeighedAt">When the waste was weighed and recorded</param>
/// <param name="StationName">Pack station where waste was recorded</param>
/// <param name="ContainerCount">Number of containers recorded</param>
/// <param name="NetWeight">Net weight of the waste</param>
/// <param name="EmptyWeight">Weight of empty containers</param>
public record PackWastePerfRecord(
    int PackWasteId,
    int EmployeeId,
    DateTime WeighedAt,
    string StationName,
    int ContainerCount,
    float NetWeight,
    float EmptyWeight);
