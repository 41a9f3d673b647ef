using System;

namespace ibex4.logging
{
    /// <summary>
    /// Summary description for Formatter.
    /// </summary>
    public abstract class Formatter
    {
        /// <summary>
        /// Global settings shared by every formatter. When true, each line starts with the record
        /// time written in TimeFormat.
        /// </summary>
        public static bool WriteTimeToLog = false;
		public static string TimeFormat = "o"; // ISO 8601

		public abstract String format(LogRecord lr);
    }
}
