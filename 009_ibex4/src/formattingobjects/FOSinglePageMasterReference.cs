/*
 * A subsequence that supplies exactly one page. The first name request returns the
 * master-reference and queues Completed. advancePageSequence commits it, after which
 * getIsCompleted is true and any further request throws.
 */
using ibex4.collections;
using ibex4.constants;
using ibex4.exceptions;
using ibex4.masters;
using ibex4.renderer;

namespace ibex4.formattingobjects {
    internal class FOSinglePageMasterReference : Subsequence
    {
        public ERepeatablePageMasterStates _state;
        public ERepeatablePageMasterStates _nextState;

        public FOSinglePageMasterReference(FRenderingContext rc) : base(rc) { }

        public override void reset() {
            _state = ERepeatablePageMasterStates.BeforeFirstCall;
        }

        /// <summary>
        /// True only after advancePageSequence has followed a name request.
        /// </summary>
        public override bool getIsCompleted(FStateSummary stateSummary) {
            if (_state == ERepeatablePageMasterStates.Completed) {
                return true;
            } else {
                return false;
            }
        }

        public override string getCurrentSimplePageMasterName(FStateSummary stateSummary) {
            // Runs before the state check, so even a call that throws updates the summary.
            stateSummary.updateForNewPageCreation();
            if (_state == ERepeatablePageMasterStates.BeforeFirstCall) {
                _nextState = ERepeatablePageMasterStates.Completed;
                return get(Ids.MASTER_REFERENCE).getString(this);
            } else {
                throw new IbexException("SinglePageMasterReference::getCurrentSimplePageMasterName called more than once");
            }
        }

        /// <summary>
        /// Commits whatever the last name request queued.
        /// </summary>
        public override void advancePageSequence() {
            _state = _nextState;
        }

        /// <summary>
        /// used by FOpagesequencemaster in isomorph 
        /// </summary>
        public override void getAllSinglePageMasterNames(ExtendedList<object> names) {
            names.push_back(get(Ids.MASTER_REFERENCE).getSpecifiedWithUnits());
        }
    }
}
