/*
 * Immutable optional hourly output target for a named unit, plus PayBy.
 */
namespace Yummy.Performance;

public record UnitOutputTarget(string UnitName, decimal? TargetOutputPerHour, int PayBy)
{
}
