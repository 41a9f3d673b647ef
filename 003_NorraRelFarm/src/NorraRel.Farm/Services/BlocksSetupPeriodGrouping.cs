/*
 * Groups every block's planting periods by resolved location and by effective and expiry dates,
 * and tests whether a block belongs to such a group. Calculate flattens the periods, groups them,
 * and builds one group per distinct key with a string key, a display name, a cultivar summary and
 * the set of field numbers. Contains resolves locations the same way, so membership agrees with
 * how Calculate grouped.
 */
using System.Globalization;
using NorraRel.Farm.Contracts;

namespace NorraRel.Farm.Services;

public static class BlocksSetupPeriodGrouping
{
    public static IReadOnlyList<BlocksSetupPeriodGroup> Calculate(
        IEnumerable<BlocksSetupBlock> blocks)
    {
        ArgumentNullException.ThrowIfNull(blocks);

        return blocks
            .SelectMany(block => block.Periods.Select(period => new
            {
                Block = block,
                Period = period,
                LocationId = period.LocationId == 0 ? block.LocationId : period.LocationId,
                LocationName = period.LocationName ?? block.LocationName
            }))
            .GroupBy(item => new
            {
                item.LocationId,
                item.LocationName,
                item.Period.EffectiveDate,
                item.Period.ExpiryDate
            })
            .Select(group =>
            {
                // A hash set keeps each field number once, so two periods of the same field in one
                // group count as one field.
                var fieldNumbers = group
                    .Select(item => item.Block.FieldNumber)
                    .ToHashSet();

                // Blank cultivar names are dropped and the rest are trimmed and grouped ignoring
                // case, keeping the first spelling seen; for example " Duke", "duke" and
                // "Bluecrop" give Duke with count 2 ahead of Bluecrop with 1.
                var cultivars = group
                    .Where(item => !string.IsNullOrWhiteSpace(item.Period.CultivarName))
                    .GroupBy(
                        item => item.Period.CultivarName!.Trim(),
                        StringComparer.OrdinalIgnoreCase)
                    .Select(cultivar => new
                    {
                        Name = cultivar.First().Period.CultivarName!.Trim(),
                        Count = cultivar.Count()
                    })
                    .OrderByDescending(cultivar => cultivar.Count)
                    .ThenBy(cultivar => cultivar.Name, StringComparer.OrdinalIgnoreCase)
                    .ToArray();

                var cultivarSummary =
                    FormatCultivars(
                        cultivars
                            .Select(item => (item.Name, item.Count))
                            .ToArray());

                return new BlocksSetupPeriodGroup(
                    CreateKey(
                        group.Key.LocationId,
                        group.Key.EffectiveDate,
                        group.Key.ExpiryDate),
                    group.Key.LocationId,
                    group.Key.LocationName,
                    group.Key.EffectiveDate,
                    group.Key.ExpiryDate,
                    fieldNumbers.Count,
                    cultivars.Length == 1
                        ? cultivars[0].Name
                        : FormatDateName(
                              group.Key.EffectiveDate,
                              group.Key.ExpiryDate),
                    cultivarSummary,
                    fieldNumbers);
            })
            .OrderBy(
                group => group.LocationName,
                StringComparer.OrdinalIgnoreCase)
            .ThenByDescending(group => group.EffectiveDate)
            .ThenByDescending(group => group.ExpiryDate)
            .ToArray();
    }

    public static bool Contains(
        BlocksSetupPeriodGroup group,
        BlocksSetupBlock block)
    {
        return group.FieldNumbers.Contains(block.FieldNumber)
            && block.Periods.Any(period =>
                   (period.LocationId == 0 ? block.LocationId : period.LocationId)
                       == group.LocationId
                   && period.EffectiveDate == group.EffectiveDate
                   && period.ExpiryDate == group.ExpiryDate);
    }

    private static string CreateKey(
        int locationId,
        DateOnly effectiveDate,
        DateOnly? expiryDate)
        => string.Create(
            CultureInfo.InvariantCulture,
            $"{locationId}:{effectiveDate:yyyyMMdd}:{expiryDate?.ToString("yyyyMMdd", CultureInfo.InvariantCulture) ?? "open"}");

    private static string FormatCultivars(IReadOnlyList<(string Name, int Count)> cultivars)
    {
        if (cultivars.Count == 0)
            return "Cultivar not set";

        if (cultivars.Count == 1)
            return cultivars[0].Name;

        // Cultivars already sorted as Duke, Bluecrop, Legacy give "Duke + 2 more".
        return $"{cultivars[0].Name} + {cultivars.Count - 1} more";
    }

    private static string FormatDateName(DateOnly effectiveDate, DateOnly? expiryDate)
    {
        var start = effectiveDate.ToString("MMM yyyy", CultureInfo.CurrentCulture);

        if (expiryDate is null)
            return $"From {start}";

        // The expiry is treated as exclusive, so the label shows the month of the day before it:
        // an expiry of 1 Jul 2025 gives "Jun 2025".
        var endDate = expiryDate.Value.AddDays(-1);

        return $"{start} – {endDate:MMM yyyy}";
    }
}
