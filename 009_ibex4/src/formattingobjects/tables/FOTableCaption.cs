/*
 * Lays out a table caption as a vertical stack of block-level children. splitImpl and
 * GetPartialSolutionsImpl each wrap the caption in a new SolutionHelperAdaptor_FOTableCaption and
 * pass it to a new SolutionHelper. The adaptor tells the helper how to create an empty caption,
 * how to attach block-level children to it, and which splitting solution to use. That solution is
 * the same TableCellSplittingSolution that table cells use.
 */
using ibex4.renderer;
using ibex4.collections;
using ibex4.layout;
using ibex4.logical;
using ibex4.regions;
using ibex4.utils;
using ibex4.interfaces;

namespace ibex4.formattingobjects.tables
{
    internal class SolutionHelperAdaptor_FOTableCaption : SolutionHelperAdaptor_BlockWithBlockLevelChildren
    {
        FOTableCaption _tc;

        public SolutionHelperAdaptor_FOTableCaption(FOTableCaption cell)
            : base(cell)
        {
            _tc = cell;
        }

        public override BlockLevelNode createObjectOfSameClass(FRenderingContext rc)
        {
            return new FOTableCaption(rc);
        }

        public override void addChildElementToHeadElement(BlockLevelNode head, ObjectWithAttributes child)
        {
            // A head of any other type is ignored without error, so nothing is added.
            if (!(head is FOTableCaption))
                return;

            // Only block-level children can go into a caption; any other child is dropped.
            if (!(child is BlockLevelNode))
                return;

            ((FOTableCaption)head).push_back((BlockLevelNode)child);
        }

        public override FSolution getClassSpecificSolution()
        {
            // The caption reuses the table-cell splitting solution, with itself as the target.
            return new TableCellSplittingSolution(_tc);
        }
    }

    class FOTableCaption : BlockWithBlockLevelChildren, SupportsPartialSolutions, AReferenceArea
    {
        public FOTableCaption(FRenderingContext rc)
            : base(rc)
        {
        }

        public override string getDescriptionForErrorMessages()
        {
            return "table-caption";
        }

        public override BlockLevelNode splitImpl(FRenderingContext rc, AreaStack stack, FORegion region, FSolution best, ExtendedList<object> regionUnpositionedBlocks, int current_column_number)
        {
            // A new adaptor and helper are made on each call, so no split state carries over
            // between calls.
            SolutionHelperAdaptor a = new SolutionHelperAdaptor_FOTableCaption(this);
            SolutionHelper h = new SolutionHelper();
            return h.splitForVerticalLayout(rc, stack, region, best, a, regionUnpositionedBlocks, current_column_number);
        }

        public override void GetPartialSolutionsImpl(FRenderingContext rc, AreaStack stack, FSolution sol, GetAreaContext context, int current_column_number)
        {
            SolutionHelperAdaptor a = new SolutionHelperAdaptor_FOTableCaption(this);
            SolutionHelper h = new SolutionHelper();
            h.CreatePartialSolutionsForVerticalLayout(rc, stack, sol, context, a, current_column_number);
        }

        /// <summary>
        /// Unlike most block containers, a caption honours an explicit height.
        /// </summary>
        public override bool getHeightPropertyAppliesToThisElement()
        {
            return true;
        }
    }
}
