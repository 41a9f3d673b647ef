using System;
using ibex4.constants;
using ibex4.properties;
using ibex4.renderer;

namespace ibex4.formattingobjects
{
    /// <summary>
    /// represents any of the types of pagemasters in
    /// Section 6.2
    /// </summary>

    internal abstract class FAbstractPageMaster : FormattingObject
    {
        public string _name;

        public FAbstractPageMaster(FRenderingContext rc, string name) : base(rc)
        {
            this._name = name;
        }

        /// <summary>
        /// name is the master-name of the document
        /// </summary>
        public string getName()
        {
            return this._name;
        }

        public void setName(string s)
        {
            this._name = s;
        }

        /// <summary>
        /// Returns the simple-page-master name for the next page. The two flags let the caller
        /// force a blank page or a last page.
        /// </summary>
        public abstract string getCurrentSimplePageMasterName(FLogicalPageNum logicalPageNumber, bool forcingBlankPage, bool forcingLastPage);

        /// <summary>
        /// Commits the state chosen by the last name lookup; call it once per page actually
        /// produced.
        /// </summary>
        public abstract void advancePageSequence();

        public virtual void reset() { }

        /// <summary>
        /// used in isomorph
        /// </summary>
        public abstract ExtendedList<object> getAllSinglePageMasterNames();

        /// <summary>
        /// Used to precalculate which of page masters allowed to be used to ensure that the layout
        /// squence is being followed.
        /// page-master-name = 5.5.14
        /// page-position =5.5.11
        /// blank-or-not-blank =5.5.9
        /// </summary>
        public abstract System.ValueTuple<bool, FFOSimplePageMaster> GetFirstMatch(FRenderingContext rc, FStateSummary FSS);
    }
}
