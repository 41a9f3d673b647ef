/*
 * Publishes each log record as one formatted line on standard output.
 */
using System;

namespace ibex4.logging
{
    /// <summary>
    /// Summary description for ConsoleHandler.
    /// </summary>
    public class ConsoleHandler : Handler
    {
        /// <summary>
        /// Static, so all ConsoleHandler instances share one lock and their lines do not
        /// interleave. Formatting also runs under it, since the formatter reuses one buffer.
        /// </summary>
        private static byte[] lock_ = new byte[0] { };
        private Formatter formatter = new LoggingTextFormatter();

        public ConsoleHandler() { }

        public override void publish(LogRecord lr)
        {
            if (lr == null || formatter == null) return;
            lock (lock_)
            {
                Console.WriteLine(formatter.format(lr));
            }
        }

        public override void close()
        {
            lock (lock_)
            {
                Console.WriteLine("Log closed");
            }
        }
    }
}
