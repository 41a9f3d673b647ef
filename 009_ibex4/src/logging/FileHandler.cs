/*
 * Appends formatted log records to a file through a 1024-byte buffered stream, writing each record
 * followed by Handler.CR. Records are flushed one at a time unless the two-argument constructor
 * turns that off. close, Dispose and the finalizer all end in Dispose, which flushes and closes
 * the file.
 */
using ibex4.utils.helpers;
using ibex4.exceptions;
using System;
using System.IO;

namespace ibex4.logging
{
    /// <summary>
    /// Summary description for FileHandler.
    /// </summary>
    public class FileHandler : Handler
    {
        private System.IO.BufferedStream _outputStream = null;
        private Formatter _formatter = new LoggingTextFormatter();
        /// <summary>
        /// When false, records stay in the buffer until it fills or Dispose flushes it.
        /// </summary>
        private bool _flushEveryRecord = true;

        public FileHandler(string fileName)
        {
            openFile(fileName);
        }

        public FileHandler(string fileName, bool flushEveryRecord)
        {
            openFile(fileName);
            _flushEveryRecord = flushEveryRecord;
        }

        private void openFile(string fileName)
        {
            try
            {
                // FileMode.Append creates the file when it is absent and keeps existing content.
                // Any failure is wrapped in IbexException.
                _outputStream = new System.IO.BufferedStream(new System.IO.FileStream(fileName, FileMode.Append, FileAccess.Write), 1024);
            }
            catch (Exception e)
            {
                throw new IbexException(e);
            }
        }

        ~FileHandler()
        {
            Dispose();
        }

        public override void publish(LogRecord lr)
        {
            // After Dispose the stream is null, so later records are dropped without error.
            if (lr == null || _formatter == null || _outputStream == null) return;
            try
            {
                string msg = _formatter.format(lr);
                ByteHelper.write(_outputStream, msg);
                ByteHelper.write(_outputStream, Handler.CR);
                if (_flushEveryRecord)
                {
                    _outputStream.Flush();
                }
            }
            catch (Exception e)
            {
                throw new IbexException(e);
            }
        }

        public override void close()
        {
            Dispose();
        }

        public override void Dispose()
        {
            if (_outputStream != null)
            {
                try
                {
                    _outputStream.Flush();
                    _outputStream.Close();
                    // Nulling the stream makes a repeated Dispose skip the flush and close.
                    _outputStream = null;
                }
                catch (Exception) { }
            }

            GC.SuppressFinalize(this);
            base.Dispose();
        }
    }
}
