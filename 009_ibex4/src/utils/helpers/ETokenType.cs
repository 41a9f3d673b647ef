/*
 * Kinds of token in a format pattern: format, prefix, separator, suffix.
 */
using System.Runtime.CompilerServices;
[assembly: InternalsVisibleTo("IbexLibTests2")]

namespace ibex4.utils.helpers
{
	enum ETokenType
	{
		Format, Prefix, Separator, Suffix
	}
}
