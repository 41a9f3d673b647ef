/*
 * Turns a Level into the lowercase word that LoggingTextFormatter puts before each message.
 */
using ibex4.logging;
using System;

namespace ibex4.logging
{
    internal class LevelTranslator
    {
	
		public static String translate(Level level)
		{
			switch (level)
			{
				case Level.SEVERE:
					return "severe";
				
				case Level.WARNING:
					return "warning";
				
				case Level.INFO:
					return "info";
				
				case Level.CONFIG:
					return "config";
				
				case Level.FINE:
					return "fine";
				
				case Level.FINER:
					return "finer";
				
				case Level.FINEST:
					return "finest";
				
				case Level.NO_LEVEL:
					return "";
				
				// OFF (7) lands here and gives an empty string. ALWAYS and ALL share the value 0
				// with FINEST, so they print as "finest".
				default:
					return "";
				
			}
		}
    }
}
