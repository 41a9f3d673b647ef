/*
 * Formats a DateTime as text chosen by the converter parameter. With no parameter it uses a fixed
 * day/month/year pattern with a 12-hour clock. The keywords "easylong", "easy" and "week" give
 * relative wording, and any other string is used as a format string. Relative cases compare
 * against DateTime.Today at call time, so the same value can display differently on a later day.
 * ConvertBack parses edited text back into a DateTime.
 */
using System;
using System.Windows.Data;

namespace ZensaRix.Shell.Converters
{
    public class DateTimeToStringConverter : IValueConverter
    {
        /// <summary>
        /// Shared instance; the converter keeps no fields, so one object can serve every binding.
        /// </summary>
        public static DateTimeToStringConverter Instance = new DateTimeToStringConverter();

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value == null)
                return "-/-/-";

            // Null gets the placeholder above; any other value that is not a DateTime throws on
            // this cast.
            var dt = (DateTime)value;

            string formatString = parameter as string;
            // The default pattern is applied by the final ToString, while keyword branches return
            // early. Today, yesterday and tomorrow are checked before the wider six-day window, so
            // those labels take priority. Example: if today is the 10th, a value on the 14th lies
            // inside (the 4th, the 16th), and "easylong" shows the full weekday name and "14".
            if (formatString == null)
                formatString = "dd/MM/yyyy hh:mm tt";
            else if (formatString == "easylong") // 27/07/2015 12:40 pm 
            {
                // time for today
                if (dt >= DateTime.Today && dt < DateTime.Today.AddDays(1))
                    return "Today " + dt.ToString("hh:mm tt");
                // time if yesterday
                if (dt >= DateTime.Today.AddDays(-1) && dt < DateTime.Today)
                    return "Yesterday " + dt.ToString("hh:mm tt");
                // time if tomorrow
                if (dt >= DateTime.Today.AddDays(1) && dt < DateTime.Today.AddDays(2))
                    return "Tomorrow " + dt.ToString("hh:mm tt");
                // time if this week
                if (dt > DateTime.Today.AddDays(-6) && dt < DateTime.Today.AddDays(6))
                    return dt.ToString("dddd dd hh:mm tt");
                // date if this year
                if (dt.Year == DateTime.Now.Year)
                    return dt.ToString("MMMM dd hh:mm tt");
                // full date if in another year
                return dt.ToString("dd/MM/yyyy hh:mm tt");
            }
            else if (formatString == "easy") // 27/07/2015 12:40 pm 
            {
                // time for today
                if (dt >= DateTime.Today && dt < DateTime.Today.AddDays(1))
                    return "Today " + dt.ToString("h:mm tt");
                // time if yesterday
                if (dt >= DateTime.Today.AddDays(-1) && dt < DateTime.Today)
                    return "Yesterday " + dt.ToString("h:mm tt");
                // time if tomorrow
                if (dt >= DateTime.Today.AddDays(1) && dt < DateTime.Today.AddDays(2))
                    return "Tomorrow " + dt.ToString("h:mm tt");
                // time if this week
                if (dt > DateTime.Today.AddDays(-6) && dt < DateTime.Today.AddDays(6))
                    return dt.ToString("ddd d h:mm tt");
                // date if this year
                if (dt.Year == DateTime.Now.Year)
                    return dt.ToString("MMM d h:mm tt");
                // full date if in another year
                return dt.ToString("dd/MM/yy h:mm tt");
            }
            else if (formatString == "week")
            {
                // Walks back from today to the Monday of the current week; on a Monday the loop
                // does not run.
                var anchor = DateTime.Today;
                while (anchor.DayOfWeek != DayOfWeek.Monday)
                    anchor = anchor.AddDays(-1);
                // Weeks run Monday to Sunday as half-open ranges. Example: on Wednesday the 10th
                // the anchor is Monday the 8th, so the 8th–14th is "This week", the 1st–7th "Last
                // week" and the 15th–21st "Next week".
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
            // Any other parameter is a custom format string. Formatting here and above uses the
            // current thread culture, not the culture argument.
            return dt.ToString(formatString);
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // value must be non-null for ToString, and TryParse reads the text with the current
            // culture.
            DateTime tempDate;
            // Text that is not a date gives UnsetValue, which the binding reports as a conversion error.
            if (!DateTime.TryParse(value.ToString(), out tempDate))
                return System.Windows.DependencyProperty.UnsetValue;
            System.Console.WriteLine("loading date string: {0}", value);
            System.Console.WriteLine("got date: {0}", tempDate.ToString());
            return tempDate;
        }
    }
}
