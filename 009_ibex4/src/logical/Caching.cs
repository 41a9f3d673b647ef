/*
 * Gives subclasses the shared constant NOT_CACHED, -1, and holds no state.
 */
namespace ibex4.logical;

internal abstract class Caching
{
	public const int NOT_CACHED = -1;

	protected Caching()
	{
	}
}
