/*
 * Keeps named loggers in a static map and creates each one on first request with a ConsoleHandler
 * attached. The static constructor creates the default logger, named by DEFAULT_LOGGER, at
 * WARNING. Each level method checks the logger's threshold. log then builds a LogRecord with the
 * optional prefix and passes it to every handler in order. The handler list is guarded by a lock
 * shared by all Logger instances, so publishing is serialized across the whole process.
 */
using ibex4.collections;
using ibex4.exceptions;
using ibex4.formattingobjects;
using System;
using System.Text;

namespace ibex4.logging
{
    /// <summary>
    /// Summary description for Logger.
    /// </summary>
    public class Logger : IDisposable
    {

        const string DEFAULT_LOGGER = "xmlpdf";
        private static ExtendedMap<string, Logger> Loggers = new ExtendedMap<string, Logger>();
        private static byte[] _loggersLock = new byte[0] { };
        private string _name = null;

        static Logger()
        {
            getLogger(Logger.DEFAULT_LOGGER).setLevel(Level.WARNING);
        }

        ~Logger()
        {
            Dispose();
        }

        public Logger(String name)
        {
            _name = name;

            addHandler(new ConsoleHandler());
        }

        /// <summary>
        /// A null from the map is taken as no entry. The lookup and the insert share one lock, so
        /// two threads asking for a new name get the same Logger.
        /// </summary>
        private static Logger getLogger(string name)
        {
            Logger log = null;
            lock (Logger._loggersLock)
            {
                log = Loggers[name];
                if (log == null)
                {
                    log = new Logger(name);
                    Loggers[name] = log;
                }
            }
            return log;
        }

        public static Logger getLogger()
        {
            return getLogger(Logger.DEFAULT_LOGGER);
        }

        private static byte[] _handlersLock = new byte[0] { };
        /// <summary>
        /// A record is passed on when this threshold is less than or equal to its level. At WARNING
        /// (5), warning (5) and severe (6) go out, while info (4) and config (3) are dropped.
        /// </summary>
        private Level logLevel = Level.WARNING;
        private string _messagePrefix = null;
        private ExtendedList<Handler> Handlers = new ExtendedList<Handler>();

        private Logger setMessagePrefix(string prefix)
        {
            this._messagePrefix = prefix;
            return this;
        }


        /// <summary>
        /// Only values from ALL (0) to SEVERE (6) are accepted. OFF (7) and NO_LEVEL (-1) are
        /// ignored and the current level stays.
        /// </summary>
        public Logger setLevel(Level level)
        {
            if (level >= Level.ALL && level <= Level.SEVERE)
            {
                this.logLevel = level;
            }
            return this;
        }

        public void warningUnsupportedAttributeValue(String attributeName, String value)
        {
            String msg = attributeName + "." + value;
            warning("The attribute '" + attributeName + "' currently does not support the value '" + value + "'");
        }

        public void warning(String msg)
        {
            warning(msg, null);
        }

        public void warning(String msg, System.Exception ex)
        {
            if (logLevel <= Level.WARNING)
                log(Level.WARNING, msg, ex);
        }

        public void warning(System.Exception ex)
        {
            if (logLevel <= Level.WARNING)
                log(Level.WARNING, null, ex);
        }

        public void severe(String msg)
        {
            severe(msg, null);
        }

        public void severe(String msg, System.Exception ex)
        {
            if (logLevel <= Level.SEVERE)
                log(Level.SEVERE, msg, ex);
        }

        public void severe(Exception ex)
        {
            if (logLevel <= Level.SEVERE)
                log(Level.SEVERE, ex);
        }

        /// <summary>
        /// Skips the threshold check, so the message reaches the handlers whatever the level.
        /// </summary>
        public void always(String msg)
        {
            log(Level.ALWAYS, msg, null);
        }


        public Logger config(String msg)
        {
            return this.config(msg, null);
        }

        public Logger config(String msg, System.Exception ex)
        {
            if (logLevel <= Level.CONFIG)
                log(Level.CONFIG, msg, ex);
            return this;
        }

        public void fine(String msg)
        {
            fine(msg, null);
        }

        public void fine(String msg, System.Exception ex)
        {
            if (logLevel <= Level.FINE)
                log(Level.FINE, msg, ex);
        }

        public void finer(String msg)
        {
            finer(msg, null);
        }

        public void finer(String msg, System.Exception ex)
        {
            if (logLevel <= Level.FINER)
                log(Level.FINER, msg, ex);
        }

        public Logger info(String msg)
        {
            info(msg, null);
            return this;
        }

        public Logger info(long number)
        {
            // The number is logged with a leading space, so 42 becomes " 42".
            info(" " + number.ToString(), null);
            return this;
        }

        public Logger info(StringBuilder msg)
        {
            info(msg.ToString(), null);
            return this;
        }

        public void info(String msg, System.Exception ex)
        {
            if (logLevel <= Level.INFO)
                log(Level.INFO, msg, ex);
        }


        /// <summary>
        /// Both debug overloads discard their arguments without logging.
        /// </summary>
        public void debug(String msg)
        {
        }

        public void debug(String msg, System.Exception ex)
        {
        }

        /// <summary>
        /// Counting handlers first avoids building a record that no handler would receive. A prefix
        /// is joined to the message with a space, or used alone when msg is null. An exception
        /// thrown by a handler propagates to the caller, and the remaining handlers do not get the
        /// record.
        /// </summary>
        private void log(Level level, String msg, System.Exception exception)
        {
            // Only construct the LogRecord if we have a handler.
            lock (_handlersLock) { if (Handlers.Count == 0) return; }
            if (_messagePrefix != null)
            {
                if (msg == null)
                {
                    msg = _messagePrefix;
                }
                else
                {
                    msg = _messagePrefix + " " + msg;
                }
            }
            LogRecord lr = new LogRecord(level, msg, exception);
            lock (_handlersLock)
            {
                for (int i = 0; i < Handlers.Count; i++)
                {
                    Handler h = Handlers[i];
                    if (h != null)
                        h.publish(lr);
                }
            }
        }

        /// <summary>
        /// The record's message is only the prefix, which may be null, so the formatter shows just
        /// the level and the exception.
        /// </summary>
        private void log(Level level, System.Exception exception)
        {
            string msg;
            // Only construct the LogRecord if we have a handler.
            lock (_handlersLock) { if (Handlers.Count == 0) return; }
            msg = _messagePrefix;
            LogRecord lr = new LogRecord(level, msg, exception);
            lock (_handlersLock)
            {
                for (int i = 0; i < Handlers.Count; i++)
                {
                    Handler h = Handlers[i];
                    if (h != null)
                        h.publish(lr);
                }
            }
        }


        public Logger addHandler(Handler h)
        {
            lock (_handlersLock)
            {
                this.Handlers.push_back(h);
            }
            return this;
        }

        /// <summary>
        /// Disposes each handler before emptying the list, so a FileHandler removed here has its
        /// file flushed and closed.
        /// </summary>
        public Logger clearHandlers()
        {
            lock (_handlersLock)
            {
                foreach (Handler h in Handlers)
                {
                    h.Dispose();
                }
                this.Handlers.clear();
            }
            return this;
        }

        /// <summary>
        /// The finalizer also comes here, so handlers are disposed when the logger is collected.
        /// </summary>
        public void Dispose()
        {
            clearHandlers();
        }
    }
}
