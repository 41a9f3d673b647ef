using ibex4.collections;
using ibex4.constants;
using ibex4.renderer;

namespace ibex4.formattingobjects {
    /// <summary>
    /// much of the logic is handled by the class which has subsequences, namely FOPageSequenceMaster
    /// </summary>
    internal abstract class Subsequence : FormattingObject {
        /// <summary>
        /// Set by FOPageSequenceMaster.addSubsequence.
        /// </summary>
        public FOPageSequenceMaster _container;

        public Subsequence(FRenderingContext rc) : base(rc) { }

        //derived classes return the name of the current simple page master
        public abstract string getCurrentSimplePageMasterName(FStateSummary stateSummary);

        //derived classes decide based on their own rules, if the page sequence is finished
        public abstract bool getIsCompleted(FStateSummary stateSummary);

        //derived classes return to their initial state
        public abstract void reset();

        //derived classes write to any records they need, based on which page master has been input.
        public abstract void advancePageSequence();

        /// <summary>
        /// used by FOpagesequencemaster in isomorph
        /// </summary>
        public abstract void getAllSinglePageMasterNames(ExtendedList<object> names);

        internal void setContainer(FOPageSequenceMaster containingPageSequenceMaster) {
            _container = containingPageSequenceMaster;
        }
    }
}
