/*
 * Whitespace collapse modes numbered from 1, so zero is no named member; default_value equals
 * collapse.
 */
namespace ibex4.constants
{
	internal enum EWhitespaceCollapse
	{
		unknown = 1,
		collapse,
		preserve,
		default_value = collapse
	}
}
