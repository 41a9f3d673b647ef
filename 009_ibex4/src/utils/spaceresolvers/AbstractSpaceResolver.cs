/*
 * Base class that gives each space resolver instance three protected lists, created empty: a
 * general pool plus a precedence pool and an optimum pool.
 */
using ibex4.formattingobjects;

namespace ibex4.utils.spaceresolvers
{
    internal class AbstractSpaceResolver
    {
        protected ExtendedList<object> _pool = new ExtendedList<object>();
        protected ExtendedList<object> _poolWithMaxPrecedence = new ExtendedList<object>();
        protected ExtendedList<object> _poolWithHighestOptimum = new ExtendedList<object>();
    }
}
