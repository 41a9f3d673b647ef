using System;

namespace ibex4.svg.css
{
	/// <summary>
	/// The start was was ended before the expected character sequence was ended
	/// E.g." foo = color: red; <- unexpected end of file while parsing CSS token on line X"
	/// </summary>
	[Serializable]
	public class UnexpectedEndOfFile : ParseError
	{
		/// <summary>
		/// Inherits ParseError, so getType gives Error; adds no state.
		/// </summary>
		public UnexpectedEndOfFile (string message, string file, int line, int column)
			: base (message, file, line, column) {}

		public UnexpectedEndOfFile ( string message, string file, int line, int column, Exception innerException )
			: base ( message, file, line, column, innerException ) {}
	}
}
