/*
 * Mutable page state shared between a page-sequence master and its subsequences, updated each time
 * a page is created.
 */
using ibex4.renderer;

namespace ibex4.formattingobjects
{
    /// <summary> 
    /// a state class which is passed down the tree
    /// </summary>

    internal class FStateSummary
    {
        public bool IsFirstPageInPageSequence;
        public bool IsLastPageInPageSequence;
        public FLogicalPageNum LogicalPageNumber;
        public bool IsBlankPage;
        public int PagesAllocatedFromSequence;

        public FStateSummary()
        {
            IsBlankPage = false;
        }

        public void updateForNewPageCreation()
        {
            IsFirstPageInPageSequence = false;
            PagesAllocatedFromSequence++;
        }

        public bool isOddPage()
        {
            // For example, logical page 3 gives 3 % 2 = 1, so the page is odd.
            return (LogicalPageNumber % 2) != 0;
        }
    }
}
