using ibex4.exceptions;
using ibex4.utils;
using ibex4.utils.helpers;
using System;
using System.IO;

namespace ibex4.logging
{
    /// <summary>
    /// Summary description for StreamHandler.
    /// </summary>
    public class StreamHandler : Handler
    {
        /// <summary>
        /// The stream is borrowed. close does nothing, and the caller keeps ownership and must
        /// flush it.
        /// </summary>
        public StreamHandler(Stream s)
        {
            this._stream = s;
        }

        private Stream _stream = null;
        private Formatter formatter = new LoggingTextFormatter();

        public override void publish(LogRecord lr)
        {
            if (lr == null || formatter == null || _stream == null) return;
            // A stream already disposed elsewhere drops the record silently. Any other write
            // failure is rethrown as IbexException.
            try
            {
                String msg = formatter.format(lr);
                ByteHelper.write(_stream, msg);
                ByteHelper.write(_stream, Handler.CR);
            }
            catch (ObjectDisposedException)
            {
                // The stream could have been disposed in the underlying rendering thread.
                // Not having logging to it should be OK.
            }
            catch (Exception ex)
            {
                throw new IbexException(ex);
            }
        }

        public override void close()
        {
        }
    }
}
