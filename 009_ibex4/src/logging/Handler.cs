/*
 * Base for log outputs: Logger hands each record to publish, and close or Dispose end the output.
 */
using System;
using ibex4.utils.helpers;

namespace ibex4.logging
{
    /// <summary>
    /// Summary description for Handler.
    /// </summary>
    public abstract class Handler : IDisposable
    {
        /// <summary>
        /// Separator that byte-stream handlers write after each record: a space, then a newline.
        /// </summary>
        public static readonly byte[] CR = ByteHelper.getBytes(" \n");

        public abstract void publish(LogRecord lr);
        public abstract void close();

        ~Handler()
        {
            Dispose();
        }

        public virtual void Dispose()
        {
            GC.SuppressFinalize(this);
        }
    }
}
