/*
 * Shows a DateTime as date-only text chosen by the parameter. No parameter means day/month/year,
 * and "easylong" and "easy" give Today, Yesterday, Tomorrow, weekday or month wording. "week"
 * names the Monday-based week relative to today, and any other string is used as a format string.
 * ConvertBack parses edited text back into a DateTime.
 */
using System;
using System.Windows.Data;

namespace ZensaRix.Shell.Converters
{
    public class DateToStringConverter : IValueConverter
    {
        /// <summary>
        /// Single shared instance; no fields are kept, so every binding can share it.
        /// </summary>
        public static DateToStringConverter Instance = new DateToStringConverter();

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value == null)
                return "-/-/-";

            // Only null gets the placeholder; other values that are not a DateTime throw on this
            // cast.
            var dt = (DateTime)value;

            string formatString = parameter as string;
            // Keyword branches compare against midnight today, so any time within a day gets that
            // day's label. The six-day window is only reached after the three single-day checks.
            // Example: if today is the 10th, a value at 23:00 on the 9th gives "Yesterday".
            if (formatString == null)
                formatString = "dd/MM/yyyy";
            else if (formatString == "easylong") // 27/07/2015
            {
                // Easy long is day, without the year if the same year
                // today
                if (dt >= DateTime.Today && dt < DateTime.Today.AddDays(1))
                    return "Today";
                // yesterday
                if (dt >= DateTime.Today.AddDays(-1) && dt < DateTime.Today)
                    return "Yesterday";
                // tomorrow
                if (dt >= DateTime.Today.AddDays(1) && dt < DateTime.Today.AddDays(2))
                    return "Tomorrow";
                // day if this week
                if (dt > DateTime.Today.AddDays(-6) && dt < DateTime.Today.AddDays(6))
                    return dt.ToString("dddd dd");
                // date if this year
                if (dt.Year == DateTime.Now.Year)
                    return dt.ToString("MMMM dd");
                // full date if in another year
                return dt.ToString("dd/MM/yyyy");
            }
            else if (formatString == "easy") // 27/07/2012
            {
                // today
                if (dt >= DateTime.Today && dt < DateTime.Today.AddDays(1))
                    return "Today";
                // yesterday
                if (dt >= DateTime.Today.AddDays(-1) && dt < DateTime.Today)
                    return "Yesterday";
                // tomorrow
                if (dt >= DateTime.Today.AddDays(1) && dt < DateTime.Today.AddDays(2))
                    return "Tomorrow";
                // day if this week
                if (dt > DateTime.Today.AddDays(-6) && dt < DateTime.Today.AddDays(6))
                    return dt.ToString("ddd d");
                // date if this year
                if (dt.Year == DateTime.Now.Year)
                    return dt.ToString("MMM d");
                // full date if in another year
                return dt.ToString("dd/MM/yy");
            }
            else if (formatString == "week") // 27/07/2012
            {
                var anchor = DateTime.Today;
                // Steps back at most six days to reach midnight on the Monday that starts this
                // week.
                while (anchor.DayOfWeek != DayOfWeek.Monday)
                    anchor = anchor.AddDays(-1);
                // Each label covers a half-open seven-day range from that Monday. Values outside
                // the three weeks fall back to month and day, or to the full date in another year.
                if (dt >= anchor && dt < anchor.AddDays(7))
                    return "This week";
                if (dt >= anchor.AddDays(-7) && dt < anchor)
                    return "Last week";
                if (dt >= anchor.AddDays(7) && dt < anchor.AddDays(14))
                    return "Next week";
                // date if this year
                if (dt.Year == DateTime.Now.Year)
                    return dt.ToString("MMM d");
                // full date if in another year
                return dt.ToString("dd/MM/yy");
            }
            // Custom format strings go to DateTime.ToString with the current culture; the culture
            // argument is not consulted.
            return dt.ToString(formatString);
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // A null value throws on ToString before any parsing.
            DateTime tempDate;
            // Unparsable text gives UnsetValue, which the binding reports as a conversion error.
            if (!DateTime.TryParse(value.ToString(), out tempDate))
                return System.Windows.DependencyProperty.UnsetValue;
            return tempDate;
        }

    }
}
