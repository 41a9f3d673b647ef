/*
 * Decides whether a conditional page master reference applies to the page described by an
 * FStateSummary by testing its page-position, odd-or-even and blank-or-not-blank values in turn. A
 * value that is null or "any" sets no condition, the first failing test returns false, and only a
 * page passing all three checks gets true.
 */
using System;
using ibex4.constants;
using ibex4.logical;
using ibex4.renderer;

namespace ibex4.formattingobjects
{
    class ConditionalPageMasterReference : ObjectWithAttributes
    {
        public ConditionalPageMasterReference(FRenderingContext rc) : base(rc) { }

        /// <summary>
        /// The acceptRestForAnyPage flag lets a "rest" position also match first and last pages;
        /// for example, "rest" on the first page returns false unless the flag is true.
        /// </summary>
        public bool matches(FStateSummary state, bool acceptRestForAnyPage)
        {
            String pageposition = this.get(Ids.PAGE_POSITION).getString(this);
            String oddOrEven = this.get(Ids.ODD_OR_EVEN).getString(this);
            String blankOrNotBlank = this.get(Ids.BLANK_OR_NOT_BLANK).getString(this);

            //not "any"
            if (pageposition != null && !("any".Equals(pageposition)))
            {
                if ("first".Equals(pageposition))
                {
                    if (!state.IsFirstPageInPageSequence)
                    {
                        return false;
                    }
                }
                if ("last".Equals(pageposition))
                {
                    if (!state.IsLastPageInPageSequence)
                    {
                        return false;
                    }
                }
                if ("only".Equals(pageposition))
                {
                    // "only" needs the page to be both first and last, which holds only in a
                    // one-page sequence.
                    if (!(state.IsLastPageInPageSequence && state.IsFirstPageInPageSequence))
                    {
                        return false;
                    }
                }
                if ("rest".Equals(pageposition) && !acceptRestForAnyPage)
                {
                    if (state.IsFirstPageInPageSequence || state.IsLastPageInPageSequence)
                        return false;
                }
            }

            //not any
            if (oddOrEven != null && !("any".Equals(oddOrEven)))
            {
                // "odd" fails on pages where isOddPage is false, and "even" fails where it is
                // true.
                if ("odd".Equals(oddOrEven) && (!state.isOddPage()))
                {
                    return false;
                }
                if ("even".Equals(oddOrEven) && state.isOddPage())
                {
                    return false;
                }
            }

            //not any
            if (blankOrNotBlank != null && !("any".Equals(blankOrNotBlank)))
            {
                if ("blank".Equals(blankOrNotBlank) && (!state.IsBlankPage))
                {
                    return false;
                }
                if ("not-blank".Equals(blankOrNotBlank) && (state.IsBlankPage))
                {
                    return false;
                }
            }

            // Values not recognised in any of the three checks cause no return false, so they fall
            // through to a match here.
            return true;
        }
    }
}
