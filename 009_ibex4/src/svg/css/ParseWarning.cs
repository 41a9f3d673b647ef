/*
 * Parse exception reported as warning severity, the base for FileError, with constructors passing
 * location details to ParseException.
 */
using System;

namespace ibex4.svg.css
{	
	[Serializable]
	public class ParseWarning : ParseException
	{
		public ParseWarning ( string message, string file, int line, int column )
			: base ( message, file, line, column ) {}

		public ParseWarning ( string message, string file, int line, int column, Exception innerException )
			: base ( message, file, line, column, innerException ) {}

		public override ParseExceptionType getType()
		{
			return ParseExceptionType.Warning;
		}
	}
}
