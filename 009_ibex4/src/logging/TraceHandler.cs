/*
 * Sends each formatted record to System.Diagnostics.Trace, so it reaches whatever trace listeners
 * are configured; close does nothing.
 */
using System;
using System.Diagnostics;
using ibex4.exceptions;

namespace ibex4.logging
{
    /// <summary>
    /// Summary description for TraceHandler.
    /// </summary>
    public class TraceHandler : Handler
    {
        public TraceHandler() { }

        private Formatter _formatter = new LoggingTextFormatter();

        public override void publish(LogRecord lr)
        {
            if (lr == null || _formatter == null) return;
            try
            {
                String msg = _formatter.format(lr);
                Trace.WriteLine(msg);
            }
            catch (Exception e)
            {
                // Any failure while formatting or writing is rethrown as IbexException, which
                // reaches the caller of the Logger method.
                throw new IbexException(e);
            }
        }

        public override void close()
        {
        }
    }
}
