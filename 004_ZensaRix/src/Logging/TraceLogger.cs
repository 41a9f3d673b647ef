/*
 * Sends the shared logger's output to a .NET TraceSource. Log categories map to trace event
 * levels, and formatted messages get a local timestamp with milliseconds. Every write is flushed
 * at once, so entries reach the listeners without waiting for a buffer to fill.
 */
using System;
using System.Diagnostics;
using Yummy.Logging;

namespace ZensaRix.Logging
{
    public class TraceLogger : VirtualLogger
    {
        readonly TraceSource trace;

        public TraceLogger(TraceSource trace)
        {
            this.trace = trace;
        }

        protected override void writeOut(Category category, string format, params object[] args)
        {
            TraceEventType tracetype;

            switch (category)
            {
                case Category.Debug:
                    tracetype = TraceEventType.Verbose;
                    break;
                case Category.Exception:
                    tracetype = TraceEventType.Error;
                    break;
                case Category.Warn:
                    tracetype = TraceEventType.Warning;
                    break;
                case Category.Info:
                    tracetype = TraceEventType.Information;
                    break;
                // Any category not listed above is logged as Information.
                default:
                    tracetype = TraceEventType.Information;
                    break;
            }

            // The interpolation produces only the timestamp. String.Format then fills the
            // {0}-style placeholders in format from args, so literal braces in format must be
            // doubled. The event id is always 0.
            this.trace.TraceEvent(tracetype, 0, String.Format($@"{DateTime.Now:yyyy-MM-dd HH:mm:ss.fff} " + format, args));
            this.trace.Flush();
        }

        protected override void writeOut(string messageToLog)
        {
            // This plain-message overload adds no timestamp and always logs at Information level.
            this.trace.TraceInformation(messageToLog);
            this.trace.Flush();
        }
    }
}
