/*
 * Adapts the logger facade to two outputs that a subclass supplies. Each format-and-arguments
 * method forwards to the categorised writeOut with a fixed category: Info, Warn, Exception or
 * Debug. The single-message Log goes to the plain writeOut instead.
 */
using System;
using Yummy.Logging;

namespace ZensaRix.Logging
{
    /// <summary>
    /// The logger facade with each of its aliases routed to two outputs that a subclass writes:
    /// a formatted entry with its category, and a plain message as given.
    /// </summary>
    public abstract class VirtualLogger : ILoggerFacade
    {
        protected abstract void writeOut(Category category, string format, params object[] args);

        protected abstract void writeOut(string messageToLog);

        /// <summary>
        /// The category and priority passed here are dropped, so only the message text reaches the
        /// plain output.
        /// </summary>
        public void Log(string message, Category category = Category.Info, Priority priority = Priority.None) => writeOut(message);

        public void Log(Category category, string format, params object[] args) => writeOut(category, format, args);

        public void LogInfo(string format, params object[] args) => writeOut(Category.Info, format, args);

        public void LogWarning(string format, params object[] args) => writeOut(Category.Warn, format, args);

        public void LogError(string format, params object[] args) => writeOut(Category.Exception, format, args);

        /// <summary>
        /// The exception is the only argument to "{0}", so the subclass's formatting decides how it
        /// reads.
        /// </summary>
        public void LogError(Exception ex) => writeOut(Category.Exception, "{0}", ex);

        public void Error(Exception ex) => writeOut(Category.Exception, "{0}", ex);

        public void Error(string format, params object[] args) => writeOut(Category.Exception, format, args);

        public void Warn(string format, params object[] args) => writeOut(Category.Warn, format, args);

        public void Info(string format, params object[] args) => writeOut(Category.Info, format, args);

        public void Debug(string format, params object[] args) => writeOut(Category.Debug, format, args);
    }
}
