/*
 * Holds candidate layout solutions and a field for the chosen best.
 */
using ibex4.formattingobjects;

namespace ibex4.layout
{
    internal class SolutionTree
    {
        public FSolution best;
        public ExtendedList<FSolution> solutions = new ExtendedList<FSolution>();
    }
}
