/*
 * Finalizes a chosen solution by consolidating its tree from the root, and orders solutions by
 * score for sorting.
 */
using ibex4.collections;
using ibex4.constants;
using ibex4.formatters;
using ibex4.formattingobjects;
using ibex4.logical;
using ibex4.renderer;

namespace ibex4.layout {
    internal class SolutionFixer {
        /// <summary>
        /// Consolidation starts at the root with no parent; a null best is ignored.
        /// </summary>
        public void fix(FSolution best, FormattingResult result_of_layout) {
            if (best == null) {
                return;
            }
            best.consolidate(null,result_of_layout);
        }
    }

    internal class SolutionComparer : IComparer<FSolution> {
        /// <summary>
        /// Orders ascending by ScoreOverall; nulls and identical objects compare as equal.
        /// </summary>
        public int Compare(FSolution? o1, FSolution? o2) {
            if (o1==null || o2==null) {
                return 0;
            }
            if (o1==o2) {
                return 0;
            }
            int result = 0;
            FSolution s1  = o1;
            FSolution s2 = o2;
            if (s1 == null || s2 == null) {
                return result;
            }
            return (s1.ScoreOverall - s2.ScoreOverall);
        }
    }
}
