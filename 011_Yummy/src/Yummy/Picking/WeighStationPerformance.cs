/*
 * Holds one weigh station's figures for a device between a start and finish time, with no logic of
 * its own.
 */
namespace Yummy.Picking;

/// <summary>
/// As a positional record, two instances with equal values compare equal.
/// </summary>
public record WeighStationPerformance(
    Guid DeviceGuid,
    DateTime StartedAt,
    DateTime FinishedAt,
    string StationName,
    string DivisionCode,
    string DivisionName,
    int LocationId,
    string LocationName,
    int WeighIns,
    decimal Kgs,
    decimal RubbishKgs,
    decimal OuterCount,
    decimal InnerCount,
    decimal WeightedUnitsPerHour);
