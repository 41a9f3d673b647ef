/*
 * Formats an elapsed time as a short age label: minutes under 3 hours, hours under 2 days, days
 * under 4 weeks and weeks beyond that, each rounded to the nearest whole unit.
 */
namespace Talredex;

public static class CompactAge {
    public static string
        From(DateTimeOffset timestamp) => From(DateTimeOffset.Now, timestamp);

    public static string
          From(DateTimeOffset now, DateTimeOffset timestamp) => From(now - timestamp);

    public static string
        From(TimeSpan age) {
        // A timestamp in the future counts as zero age, which gives "0m".
        if (age < TimeSpan.Zero)
            age = TimeSpan.Zero;

        const double minutesPerHour = 60;
        const double hoursPerDay = 24;
        const double daysPerWeek = 7;

        if (age.TotalMinutes < 3 * minutesPerHour)
            return $"{Math.Max(0, (int)Math.Round(age.TotalMinutes))}m";

        if (age.TotalHours < 2 * hoursPerDay)
            return $"{Math.Max(1, (int)Math.Round(age.TotalHours))}h";

        if (age.TotalDays < 4 * daysPerWeek)
            return $"{Math.Max(1, (int)Math.Round(age.TotalDays))}d";

        // For example, 45 days is about 6.43 weeks, which gives "6w".
        return $"{Math.Max(1, (int)Math.Round(age.TotalDays / daysPerWeek))}w";
    }
}
