/*
 * Token kinds for the expression parser: numbers, strings, brackets, commas, arithmetic operators
 * with unary and infix minus told apart, and named functions.
 */
using System.Runtime.CompilerServices;
[assembly: InternalsVisibleTo("IbexLibTests2")]

namespace ibex4.parser2
{
	internal enum eTokenType
	{
		NUMBER, UNKNOWN, FN_MIN, FN_ROUND, FN_LABEL_END, FN_BODY_START,
		FN_LARGER, QUOTED_STRING, STRING, EOF, OPEN_BRACKET, CLOSE_BRACKET,
		COMMA, TIMES, DIVIDE, UNARY_MINUS, INFIX_MINUS, MOD, PLUS,
		FN_FOLIO_EVEN, FN_FOLIO_ODD, FN_FROM_PARENT, FN_AVAILABLE, FN
	};
}
