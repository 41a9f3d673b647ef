/*
 * Error-severity parse exception for syntax problems; it inherits the Error type from ParseError.
 */
using System;

namespace ibex4.svg.css
{
	[Serializable]
	public class SyntaxError : ParseError
	{
		public SyntaxError ( string message, string file, int line, int column )
			: base ( message, file, line, column ) { }

		public SyntaxError ( string message, string file, int line, int column, Exception innerException )
			: base ( message, file, line, column, innerException ) { }
	}
}
