/*
 * Whitespace handling near linefeeds, numbered from 1. default_value equals
 * ignore_if_surrounding_linefeed, which is 5.
 */
namespace ibex4.constants
{
	internal enum EWhitespaceTreatment
	{
		ignore = 1,
		preserve,
		ignore_if_before_linefeed,
		ignore_if_after_linefeed,
		ignore_if_surrounding_linefeed,
		default_value = ignore_if_surrounding_linefeed
	}
}
