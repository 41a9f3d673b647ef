/*
 * Holds the month a reporting season starts in; a missing month, or one outside 1–12 such as 0 or
 * 13, falls back to month 1.
 */
namespace NorraRel.Farm.Contracts;

public sealed record FarmReportContext(int SeasonStartMonth)
{
    public static FarmReportContext Default { get; } = new(1);

    public static FarmReportContext FromSeasonStartMonth(int? seasonStartMonth)
    {
        return seasonStartMonth is >= 1 and <= 12
            ? new FarmReportContext(seasonStartMonth.Value)
            : Default;
    }
}
