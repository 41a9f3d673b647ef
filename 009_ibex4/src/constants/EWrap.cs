/*
 * Wrap modes: wrap, or no-wrap variants that keep overflow visible, discard it, or treat it as an
 * error.
 */
namespace ibex4.constants
{
	internal enum EWrap
	{
		wrap,
		no_wrap_visible,
		no_wrap_discard,
		no_wrap_error
	}
}
