/*
 * Captures one log event: its level, message and exception, plus the time, a running sequence
 * number and the creating thread, all taken when the constructor runs on the logging thread.
 */
using System;
using System.Text;
using System.Threading;
using System.Security.Principal;

namespace ibex4.logging
{
	/// <summary>
	/// Summary description for LogRecord.
	/// </summary>
	public class LogRecord
	{
		public LogRecord(Level level, string message, Exception exception)
		{
			this.date = System.DateTime.Now;
			// Numbers come from a counter shared by all records: the first gets 0, the next 1, and
			// so on.
			this.sequence = classSequence++;
			this.thread = Thread.CurrentThread.GetHashCode();
            // Null when the thread was never named.
            this.threadName = Thread.CurrentThread.Name;
            this.buffer = new StringBuilder();
			this._message = message;
			this._level = level;
			this._exception = exception;
        }

		public DateTime date;

		public long millis;

		public long sequence;

		private Level _level;

		public Level getLevel()
		{
			return this._level;
		}

		private static long classSequence = 0;

		private Exception _exception;

		public int thread;

        public string threadName;

		private string _message;

		public string getMessage()
		{
			return this._message;
		}

		public Exception getException()
		{
			return this._exception;
		}

		private StringBuilder buffer = null;
	}
}
