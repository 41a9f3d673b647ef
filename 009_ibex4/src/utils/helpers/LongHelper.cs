/*
 * Holds MaxValue, which equals the largest 32-bit int, 2147483647, not long's maximum.
 */
namespace ibex4.utils.helpers;

internal class LongHelper
{
    public const long MaxValue = 2147483647;
}
