/*
 * Converts between a DateTime and clock text for a WPF binding. A DateTime is shown as 24-hour
 * "HH:mm". Typed text is read by ClockTimeParser and added to today's date. The parser accepts
 * colon- or dot-separated times, bare runs of one to four digits, and an am/pm or a/p suffix. It
 * reports failure by returning false, and the converter turns that failure into a FormatException.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Windows.Data;

namespace ZensaRix.Performance;

/// <summary>
/// 入力は時刻（時：分）
/// そのまま DateTime.Today と加算し、日付を返す
/// 時：には 0:00 ~ 23:59
/// </summary>
public sealed class ClockTimeConverter: IValueConverter
{
    public object Convert(
        object value,
        Type targetType,
        object parameter,
        CultureInfo culture)
    {
        // Anything that is not a DateTime, null included, is shown as empty text.
        if (value is not DateTime dt)
            return "";

        return dt.ToString("HH:mm", CultureInfo.InvariantCulture);
    }

    public object? ConvertBack(
        object? value,
        Type targetType,
        object parameter,
        CultureInfo culture)
    {
        // Blank or whitespace-only text writes null back instead of failing.
        string? input = value?.ToString();
        if (string.IsNullOrWhiteSpace(input))
            return null;

        if (ClockTimeParser.TryParse(input, out TimeSpan time))
            return DateTime.Today.Add(time);

        throw new FormatException("Enter a time such as 14:00, 1400 or 2pm.");
    }
}

internal static class ClockTimeParser
{
    public static bool TryParse(string? input, out TimeSpan time)
    {
        time = default;
        // Lowercases the text and removes every space, so " 2 PM " and "2pm" parse alike.
        string? value = input?.Trim().ToLowerInvariant().Replace(" ", "");
        if (string.IsNullOrEmpty(value))
            return false;

        bool? isPm = null;
        if (value.EndsWith("am", StringComparison.Ordinal))
        {
            isPm = false;
            value = value[..^2];
        }
        else if (value.EndsWith("pm", StringComparison.Ordinal))
        {
            isPm = true;
            value = value[..^2];
        }
        else if (value.EndsWith("a", StringComparison.Ordinal))
        {
            isPm = false;
            value = value[..^1];
        }
        else if (value.EndsWith("p", StringComparison.Ordinal))
        {
            isPm = true;
            value = value[..^1];
        }

        value = value.Replace('.', ':');
        int hour;
        int minute;
        if (value.Contains(':'))
        {
            string[] parts = value.Split(':');
            // Exactly one separator with digits on both sides is required. NumberStyles.None
            // rejects signs and whitespace, so "-1:30", ":30" and "1:2:3" all fail.
            if (parts.Length != 2
                || parts.Any(string.IsNullOrEmpty)
                || !int.TryParse(parts[0], NumberStyles.None, CultureInfo.InvariantCulture, out hour)
                || !int.TryParse(parts[1], NumberStyles.None, CultureInfo.InvariantCulture, out minute))
            {
                return false;
            }
        }
        else
        {
            // Without a separator, the last two digits are minutes when there are more than two:
            // "930" gives 9:30 and "1400" gives 14:00, while "14" or "2" is a whole hour.
            if (!value.All(char.IsDigit) || value.Length is < 1 or > 4)
                return false;

            string hourText = value.Length > 2 ? value[..^2] : value;
            string minuteText = value.Length <= 2 ? "0" : value[^2..];
            if (!int.TryParse(hourText, NumberStyles.None, CultureInfo.InvariantCulture, out hour)
                || !int.TryParse(minuteText, NumberStyles.None, CultureInfo.InvariantCulture, out minute))
            {
                return false;
            }
        }

        if (minute is < 0 or > 59)
            return false;

        // With a suffix the hour must be 1–12. Hour 12 is folded to 0 first, then pm adds 12, so
        // "12am" is 0:00, "12pm" is 12:00 and "2pm" is 14:00.
        if (isPm != null)
        {
            if (hour is < 1 or > 12)
                return false;
            if (hour == 12)
                hour = 0;
            if (isPm.Value)
                hour += 12;
        }
        else if (hour is < 0 or > 23)
        {
            return false;
        }

        time = new TimeSpan(hour, minute, 0);
        return true;
    }
}
