using Yummy.Picking;

namespace NorraRel.Farm.Charts.PickingPerformance;

/// <summary>
/// Describes one chartable picker event point.
/// </summary>
public sealed record PickerPerformancePoint(
    int EmployeeId,
    string EmployeeName,
    DateTime RecordedAt,
    decimal KgsPicked,
    decimal KgsPerHour,
    decimal MinutesFromStart = 0);
