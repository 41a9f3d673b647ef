/*
 * Formats a LogRecord as text: an optional timestamp and colon, the level word and a colon, then
 * the message. An exception adds its type, message and stack trace, then the type and message of
 * each inner exception, each on its own line.
 */
using System;
using System.Text;

namespace ibex4.logging
{
    /// <summary>
    /// Summary description for LoggingTextFormatter.
    /// </summary>
    internal class LoggingTextFormatter : Formatter
    {
        /// <summary>
        /// Reused across calls and cleared each time, so one instance must not format on two
        /// threads at once. Callers serialize it, for example through the Logger lock.
        /// </summary>
        private StringBuilder buffer;

        public override string format(LogRecord LR)
        {
            if (this.buffer == null)
            {
                this.buffer = new StringBuilder();
            }
            else
            {
                this.buffer.Length = 0;
            }

            if (Formatter.WriteTimeToLog)
            {
                try
                {
                    String thedate = LR.date.ToString(Formatter.TimeFormat);
                    this.buffer.Append(thedate);
                    this.buffer.Append(":");
                }
                catch (Exception) { }
            }

            this.buffer.Append(LevelTranslator.translate(LR.getLevel()));

			// The colon is added only when something came before it. A WARNING record with message
			// "x" gives "warning:x", while a NO_LEVEL record with no timestamp gives just "x".
			if (this.buffer.Length > 0) {
				this.buffer.Append(":");
			}

            String msg = LR.getMessage();
            if (msg != null)
            {
                this.buffer.Append(msg);
            }

            Exception ex = LR.getException();
            if (ex != null)
            {
                this.buffer.Append("\n" + "Exception:" + ex.GetType().Name + " " + ex.Message);
                this.buffer.Append("\n" + ex.StackTrace);
                for (Exception innerEx = ex.InnerException; innerEx != null; innerEx = innerEx.InnerException)
                {
                    this.buffer.Append("\n" + "inner exception:" + innerEx.GetType().Name + " " + innerEx.Message);
                }
            }
            return this.buffer.ToString();
        }
    }
}
