/*
 * Turns a named request parameter into a date, accepting exact yyyy-MM-dd text or "today" with an
 * optional signed whole-day offset. GetDate looks the name up and passes the raw string to
 * ParseDate; missing, blank or malformed values come back as null.
 */
namespace NorraRel.Farm.Contracts;

public static class PeopleGroupParameterValues
{
    /// <summary>
    /// Gets a date parameter from a request. Accepts <c>yyyy-MM-dd</c> or the relative
    /// tokens <c>today</c>, <c>today+N</c> and <c>today-N</c> (whole days).
    /// Returns null when missing or malformed.
    /// </summary>
    public static DateOnly? GetDate(this PeopleGroupRequest request, string name)
    {
        if (!request.Parameters.TryGetValue(name, out var raw))
        {
            return null;
        }

        return ParseDate(raw);
    }

    public static DateOnly? ParseDate(string? raw)
    {
        if (string.IsNullOrWhiteSpace(raw))
        {
            return null;
        }

        var value = raw.Trim();

        // The match ignores case, so "TODAY-3" works; for "today+7" the remainder is "+7".
        if (value.StartsWith("today", StringComparison.OrdinalIgnoreCase))
        {
            var today = DateOnly.FromDateTime(DateTime.Today);
            var rest = value["today".Length..];

            if (rest.Length == 0)
            {
                return today;
            }

            // AllowLeadingSign accepts "+7" or "-2", but inner spaces such as "today +1" fail and
            // give null.
            return int.TryParse(rest,
                System.Globalization.NumberStyles.AllowLeadingSign,
                System.Globalization.CultureInfo.InvariantCulture,
                out var offsetDays)
                ? today.AddDays(offsetDays)
                : null;
        }

        // The format is exact, so a month or day without its leading zero is rejected.
        return DateOnly.TryParseExact(value, "yyyy-MM-dd",
            System.Globalization.CultureInfo.InvariantCulture,
            System.Globalization.DateTimeStyles.None,
            out var parsed)
            ? parsed
            : null;
    }
}
