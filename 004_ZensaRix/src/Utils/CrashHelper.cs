/*
 * Logs a failure message and its exception to the trace listeners, then, depending on the method,
 * also shows the formatted message in a dialog and shuts the application down. All three methods
 * format the message with the same args for both trace and dialog.
 */
using System.Diagnostics;
using System.Windows;

namespace ZensaRix.Utils
{
    public class CrashHelper
    {
        public static void CrashAndStop( Exception ex, string crashMessage, params object[] args )
        {
            Trace.TraceError( crashMessage, args );
            Trace.TraceError( "Details: {0}", ex );
            // Flushing before the blocking dialog and the shutdown gets the trace output written
            // first.
            Trace.Flush();
            MessageBox.Show( string.Format( crashMessage, args ) );
            Application.Current.Shutdown();
        }

        public static void CrashAndContinue( Exception ex, string crashMessage, params object[] args )
        {
            Trace.TraceError( crashMessage, args );
            Trace.TraceError( "Details: {0}", ex );
            Trace.Flush();
            MessageBox.Show( string.Format( crashMessage, args ) );
        }

        public static void CrashSilently( Exception ex, string crashMessage, params object[] args )
        {
            Trace.TraceError( crashMessage, args );
            Trace.TraceError( "Details: {0}", ex );
            Trace.Flush();
        }
    }
}
