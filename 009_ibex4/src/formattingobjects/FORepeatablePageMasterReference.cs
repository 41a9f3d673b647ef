/*
 * A subsequence that gives the same master-reference name for every page. Its base class counts
 * each advance and reports completion once maximum-repeats is reached, if that property is set.
 */
using ibex4.collections;
using ibex4.constants;
using ibex4.exceptions;
using ibex4.masters;
using ibex4.properties;
using ibex4.renderer;

namespace ibex4.formattingobjects
{
    internal class FORepeatablePageMasterReference : PageMasterWithMaximumRepeats
    {
        public ERepeatablePageMasterStates _state;
        public ERepeatablePageMasterStates _nextState;

        public FORepeatablePageMasterReference(FRenderingContext rc) : base(rc) { }

        public override void reset()
        {
            _state = ERepeatablePageMasterStates.BeforeFirstCall;
            base.reset();
        }

        /// <summary>
        /// Both branches return the same name, so the tracked state does not affect the result.
        /// </summary>
        public override string getCurrentSimplePageMasterName(FStateSummary stateSummary)
        {
            switch (_state)
            {
                case ERepeatablePageMasterStates.BeforeFirstCall:
                    _nextState = ERepeatablePageMasterStates.Running;
                    return get(Ids.MASTER_REFERENCE).getString(this);
                case ERepeatablePageMasterStates.Running: 
                default:
                    _nextState = ERepeatablePageMasterStates.Running;
                    return get(Ids.MASTER_REFERENCE).getString(this);

            }
        }

        /// <summary>
        /// Calling the base is what increments the page count used by getIsCompleted.
        /// </summary>
        public override void advancePageSequence()
        {
            _state = _nextState;
            base.advancePageSequence();
        }

        /// <summary>
        /// used by FOpagesequencemaster in isomorph
        /// </summary>
        public override void getAllSinglePageMasterNames(ExtendedList<object> names)
        {
            // Uses the specified property value rather than getString.
            names.push_back(get(Ids.MASTER_REFERENCE).getSpecifiedWithUnits());
        }
    }
}
