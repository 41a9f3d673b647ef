using System;
using ibex4.exceptions;

namespace ibex4.svg.css {
    
	/// <summary>
	/// Base for style sheet parse problems, carrying file, line and column; subclasses say through
	/// getType whether it is an error or a warning.
	/// </summary>
	[Serializable]
	public abstract class ParseException : IbexException {

		private const String MSBuildErrorFormat	= "{0}({1},{2}): {3} {4}: {5}";

		private String file;
		/// <summary>
		/// Both constructors set these, so -1 appears only if passed in.
		/// </summary>
		private int line = -1;
		private int column = -1;
		private int code;
  
		/// <summary>
		/// Gets the kind of exception it is
		/// </summary>
		/// <returns></returns>
		public abstract ParseExceptionType getType();
		
		public ParseException ( string amessage, String afile, int aline, int acolumn )
			: base ( amessage )
		{
			this.file = afile;
			this.line = aline;
			this.column = acolumn;
		}

		public ParseException(string amessage, String afile, int aline, int acolumn, Exception ainnerException)
			: base(amessage, ainnerException) {
			this.file = afile;
			this.line = aline;
			this.column = acolumn;
		}

		/// <summary>
		/// Virtual so a subclass can supply its own code.
		/// </summary>
		public virtual int getCode() {
			return this.code;
		}

		/// <summary>
		/// The file in which the error occurred
		/// </summary>
		/// <returns></returns>
		public string getFile()
		{
			return file;
		}

		/// <summary>
		/// The line on which the error occurred
		/// </summary>
		/// <returns></returns>
		public int getLine()
		{
			return line;
		}

		/// <summary>
		/// The column on which the error occurred
		/// </summary>
		/// <returns></returns>
		public int getColumn()
		{
			return column;
		}
	}
}
