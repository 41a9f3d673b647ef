using ibex4.constants;
using ibex4.properties;
using ibex4.renderer;

namespace ibex4.formattingobjects {

    /// <summary>
    /// a subsequence that counts the pages it has produced and is completed
    /// once that count reaches the limit given by its own property, if one is set.
    /// </summary>
    internal abstract class PageMasterWithMaximumRepeats : Subsequence {
        private int _pagesDone;

        public PageMasterWithMaximumRepeats(FRenderingContext rc) : base(rc) { }

        public override bool getIsCompleted(FStateSummary stateSummary) {
            // With no limit set through property 185, the subsequence never completes on its own.
            // Example: with a limit of 2 it is completed after two advances.
            if (GetHasPropertyNotInherited(Ids.MAXIMUM_REPEATS)) {
                Property limit = get(Ids.MAXIMUM_REPEATS);
                if (_pagesDone >= limit.getInteger(this)) {
                    return true;
                }
            }

            return false;
        }

        public override void advancePageSequence() {
            _pagesDone++;
        }

        public override void reset() {
            _pagesDone = 0;
        }
    }
}
