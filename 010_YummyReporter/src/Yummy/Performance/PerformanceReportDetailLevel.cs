/*
 * Declares three detail levels; Basic has value 0, so it is the enum's default.
 */
namespace Yummy.Performance;

public enum PerformanceReportDetailLevel
{
    Basic,
    Standard,
    Full
}
