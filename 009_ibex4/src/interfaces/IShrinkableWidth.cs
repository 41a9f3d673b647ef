/*
 * Asks an object to narrow its width to a value in mps, optionally forcing it.
 */
namespace ibex4.interfaces
{
    internal interface IShrinkableWidth
    {
        void reduceWidthTo(int mps, bool force);
    }
}
