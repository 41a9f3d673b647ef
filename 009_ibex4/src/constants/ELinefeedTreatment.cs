/*
 * Linefeed handling modes. Numbering starts at 1, so the zero default is no named member, and
 * default_value equals ignore.
 */
namespace ibex4.constants
{
	internal enum ELinefeedTreatment
	{
		ignore = 1, preserve, treat_as_space, default_value = ignore
	}
}
