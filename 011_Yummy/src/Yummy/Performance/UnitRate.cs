/*
 * Immutable optional rate for a named unit, plus PayBy.
 */
namespace Yummy.Performance;

public record UnitRate(string UnitName, decimal? Rate, int PayBy)
{
}
