/*
 * Picks the simple page master name for each page by working through its subsequences in order.
 * One FStateSummary is shared across all pages and handed to the subsequences, which read and
 * update it. A page takes two calls in order: getCurrentSimplePageMasterName, then
 * advancePageSequence, which commits the queued state and lets the current subsequence count the
 * page. When the current subsequence reports completed, the next one is taken. When none remain,
 * the class logs an error and returns the last name produced. GetFirstMatch looks ahead using a
 * summary the caller supplies and leaves the stepping state alone.
 */
using System;
using System.Collections.Generic;
using ibex4.collections;
using ibex4.constants;
using ibex4.exceptions;
using ibex4.logging;
using ibex4.renderer;

namespace ibex4.formattingobjects {
    /// <summary>
    /// handles a sequence of sub-sequences of page-sequence masters.
    /// Instances are created by various implementations of Parse.
    /// </summary>
    internal class FOPageSequenceMaster : FAbstractPageMaster {
        /// <summary>
        /// _state changes only through advancePageSequence (copying _nextState), reset, or the
        /// switch to Error below.
        /// </summary>
        private ERepeatablePageMasterStates _state;
        private ERepeatablePageMasterStates _nextState;

        private Subsequence _currentSequence;
        private Subsequence _lastSequence;
        private string _lastName;
        private System.Collections.IEnumerator _iterator;

        /// <summary>
        /// Reused for every page, so its flags and counters carry over from one call to the next.
        /// </summary>
        private FStateSummary _stateSummary = new FStateSummary();
        private ExtendedList<object> _subsequences = new ExtendedList<object>();

        public FOPageSequenceMaster(FRenderingContext rc, string name) : base(rc, name) {
            // Runs before any subsequence exists, so at this point it only sets the state and the
            // summary flags.
            reset();
        }

        public override string getCurrentSimplePageMasterName(FLogicalPageNum logicalPageNumber, bool forcingBlankPage, bool forcingLastPage) {
            _stateSummary.LogicalPageNumber = logicalPageNumber;
            _stateSummary.IsBlankPage = forcingBlankPage;

            // The last-page flag is set only when both flags are forced; nothing in this method
            // clears it, and only reset sets it back to false.
            if (forcingBlankPage & forcingLastPage) {
                _stateSummary.IsLastPageInPageSequence = true;
            }

            // A master without subsequences throws on every request.
            if (_subsequences.Count == 0) {
                throw new IbexException("page-sequence-master has no sub-sequences");
            }

            switch (_state) {
                // The first call takes the first subsequence without checking whether it is
                // completed.
                case ERepeatablePageMasterStates.BeforeFirstCall:
                    this._iterator = _subsequences.GetEnumerator();
                    _iterator.MoveNext();
                    this._currentSequence = (Subsequence)_iterator.Current;
                    this._nextState = ERepeatablePageMasterStates.Running;
                    break;
                case ERepeatablePageMasterStates.Running:
                    // Moves forward at most one subsequence per call. If the newly taken one is
                    // also completed, the check further down returns the previous name, and the
                    // next call moves on again.
                    if (_currentSequence.getIsCompleted(_stateSummary)) {
                        if (_iterator.MoveNext()) {
                            this._currentSequence = (Subsequence)_iterator.Current;
                        } else {
                            Logger.getLogger().severe("Ran out of subsequences in fo:page-sequence-master '" + this.getName() + "'");
                            // The exhausted subsequence stays current, so the completion check
                            // below makes this call return the previous name.
                            this._state = ERepeatablePageMasterStates.Error;
                        }
                    }
                    break;
                case ERepeatablePageMasterStates.Error:
                    // May be null if no name has been produced yet.
                    return this._lastName;
                default:
                    Logger.getLogger().severe("Unknown state in getCurrentSimplePageMaster()");
                    this._currentSequence = _lastSequence;
                    break;
            }

            // _lastSequence keeps the most recent non-null subsequence as a fallback, which the
            // default branch also uses.
            if (this._currentSequence != null) {
                this._lastSequence = this._currentSequence;
            }

            if (this._currentSequence == null) {
                this._currentSequence = _lastSequence;
            }

            if (this._currentSequence == null) {
                return this._lastName;
            }

            // For example, a repeatable reference with maximum-repeats 2 reports completed after
            // two advances, so the previous name is returned.
            if (this._currentSequence.getIsCompleted(_stateSummary)) {
                return this._lastName;
            }

            // The subsequence may update the shared summary, for example by clearing the
            // first-page flag.
            string new_name = _currentSequence.getCurrentSimplePageMasterName(_stateSummary);
            _lastName = new_name;
            return new_name;
        }

        /// <summary>
        /// Meant to follow a name request for the same page, since it commits the state that
        /// request queued.
        /// </summary>
        public override void advancePageSequence() {
            _state = _nextState;
            _currentSequence.advancePageSequence();
        }

        /// <summary>
        /// Resets every subsequence and the page-position flags. LogicalPageNumber and
        /// PagesAllocatedFromSequence are left unchanged, and the next name request creates a fresh
        /// iterator.
        /// </summary>
        public override void reset() {
            _state = ERepeatablePageMasterStates.BeforeFirstCall;
            foreach (Subsequence ss in _subsequences) {
                ss.reset();
            }

            _stateSummary.IsFirstPageInPageSequence = true;
            _stateSummary.IsLastPageInPageSequence = false;
            _stateSummary.IsBlankPage = false;
        }

        /// <summary>
        /// A null subsequence is ignored; an added one gets a back-reference to this master.
        /// </summary>
        public void addSubsequence(Subsequence a) {
            if (a != null) {
                this._subsequences.push_back(a);
                a.setContainer(this);
            }
        }

        /// <summary>
        /// used by FOpagesequencemaster in isomorph 
        /// </summary>
        public override ExtendedList<object> getAllSinglePageMasterNames() {
            ExtendedList<object> names = new ExtendedList<object>();

            if (!ExtendedList<object>.empty(this._subsequences)) {
                foreach (Subsequence s in _subsequences) {
                    s.getAllSinglePageMasterNames(names);
                }
            }

            return names;
        }

        /// <summary>
        /// Only a repeatable-page-master-alternatives can produce a match. Before the first call
        /// the first subsequence is checked, and while running the current one is checked; single
        /// and repeatable references give (false, null).
        /// </summary>
        public override System.ValueTuple<bool, FFOSimplePageMaster> GetFirstMatch(FRenderingContext rc, FStateSummary FSS) {
            if (_subsequences.Count == 0) {
                return new System.ValueTuple<bool, FFOSimplePageMaster>(false, null);
            }

            // An empty or null result means no match.
            string result = "";

            if (_state == ERepeatablePageMasterStates.Error) {
                return new System.ValueTuple<bool, FFOSimplePageMaster>(false, null);
            }

            if (_state == ERepeatablePageMasterStates.BeforeFirstCall) {
                object item1 = this._subsequences[0];
                if (item1 is FORepeatablePageMasterAlternatives) {
                    FORepeatablePageMasterAlternatives alt = ((FORepeatablePageMasterAlternatives)item1);

                    result = alt.GetMatchForState(FSS);
                }
            } else {
                if (_state == ERepeatablePageMasterStates.Running) {
                    if (_currentSequence == null) {
                        return new System.ValueTuple<bool, FFOSimplePageMaster>(false, null);
                    }

                    /* the alternatives should only represent the page sequences
                    available as children of the current running page master.
                    */
                    if (_currentSequence is FORepeatablePageMasterAlternatives) {
                        FORepeatablePageMasterAlternatives alt =
                        ((FORepeatablePageMasterAlternatives)_currentSequence);
                        result = alt.GetMatchForState(FSS);
                    }
                }
            }

            if (result != null && result.Length > 0) {
                // Looks the name up in the rendering context's layout master set; the cast
                // requires it to name a simple page master.
                FFOSimplePageMaster matching_page_master = (FFOSimplePageMaster)rc.getLayoutMasterSet().getPageMasters()[result];
                if (matching_page_master == null) {
                    throw new IbexException(" a page-sequence-master uses " + 184 + " '" + result + "' which was not found");
                }

                return new System.ValueTuple<bool, FFOSimplePageMaster>(true, matching_page_master);
            }

            return new System.ValueTuple<bool, FFOSimplePageMaster>(false, null);
        }
    }
}
