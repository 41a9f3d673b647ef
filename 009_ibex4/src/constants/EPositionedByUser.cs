/*
 * Whether an object was positioned absolutely by the user, was not, or is not yet known.
 */
namespace ibex4.constants
{
	internal enum EPositionedByUser
	{
        Unknown,
		No,
		YesAbsolutely
	}
}
