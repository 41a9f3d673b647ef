/*
 * Checks an object for overflow and reports it.
 */
namespace ibex4.interfaces
{
	interface SupportsOverflowReporting
	{
		void checkOverflowAndReport();
	}
}
