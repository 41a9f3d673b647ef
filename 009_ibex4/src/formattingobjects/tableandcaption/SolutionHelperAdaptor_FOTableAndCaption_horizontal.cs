/*
 * Base for the side-by-side cases. Layout is reported as not vertical, and each child gets its own
 * solution: a table gets a TableSplittingSolution, a caption gets a TableCaptionSplittingSolution,
 * and any other child gets null. first and remove_first always return null, overriding the base
 * lookups.
 */
using ibex4.formattingobjects.tables;
using ibex4.layout;
using ibex4.logical;

namespace ibex4.formattingobjects.tableandcaption
{
    /// <summary>
    /// handles FOTableAndCaption_End and FOTableAndcaption_Start
    /// </summary>
    internal abstract class SolutionHelperAdaptor_FOTableAndCaption_horizontal : SolutionHelperAdaptor_FOTableAndCaption
    {

        public SolutionHelperAdaptor_FOTableAndCaption_horizontal(FOTableAndCaption block) : base(block) { }

        public override FSolution getClassSpecificSolutionForChild(BlockLevelNode child)
        {
            if (child is FOTable)
            {
                return new TableSplittingSolution(child);
            }
            else if (child is FOTableCaption) 
            {
                return new TableCaptionSplittingSolution(child);
            }
            return null;
        }

        public override bool getLayoutIsVertical()
        {
            return false;
        }

        public override ObjectWithAttributes first() 
        {
            return null;
        }
        public override ObjectWithAttributes remove_first() {
            return null;
        }
    }
}
