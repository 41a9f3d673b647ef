/*
 * Parse exception reported as error severity; SyntaxError and UnexpectedEndOfFile derive from it
 * and keep this severity.
 */
using System;

namespace ibex4.svg.css {
    [Serializable]
    public class ParseError : ParseException 	{

        public ParseError(string message, String file, int line, int column) : base(message, file, line, column) { }
        public ParseError(string message, String file, int line, int column, Exception innerException) : base(message, file, line, column, innerException) { }

        public override ParseExceptionType getType() {
            return ParseExceptionType.Error;
        }


    }
}
