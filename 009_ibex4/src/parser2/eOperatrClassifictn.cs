using System.Runtime.CompilerServices;
[assembly: InternalsVisibleTo("IbexLibTests2")]

namespace ibex4.parser2
{
	enum eOperatrClassifictn
	{
		/// <summary>
		/// Operator positions the expression parser recognises.
		/// </summary>
		undefined, prefix, postfix, infix, confix_open, confix_or_function_close,
		function_open, comma, end_of_input,
		/// <summary>
		/// used to signify the end of any list of operators
		/// </summary>
		highest = end_of_input,
	}
}
