using System;

namespace ibex4.svg.css
{
	/// <summary>
	/// File inclusion errors.
	/// E.g. Can't resolve @include { missingfile.css }
	/// </summary>
	[Serializable]
	public class FileError : ParseWarning
	{
		/// <summary>
		/// Derives from ParseWarning, so a failed include is reported as a warning, not an error.
		/// </summary>
		public FileError ( string message, string file, int line, int column )
			: base ( message, file, line, column ) {}

		public FileError ( string message, string file, int line, int column, Exception innerException )
			: base ( message, file, line, column, innerException ) {}
	}
}
