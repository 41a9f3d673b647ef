/*
 * Adapts a caption-after-table side-by-side node for SolutionHelper: it exposes the parts in
 * table-then-caption order and makes fresh FOTableAndCaption_End nodes for split remainders.
 */
using ibex4.logical;
using ibex4.layout;
using ibex4.renderer;
using ibex4.formattingobjects.tables;

namespace ibex4.formattingobjects.tableandcaption
{
    internal class SolutionHelperAdaptor_FOTableAndCaption_End : SolutionHelperAdaptor_FOTableAndCaption_horizontal
    {
        public SolutionHelperAdaptor_FOTableAndCaption_End(FOTableAndCaption_End block) : base(block) {}

        /// <summary>
        /// Index 0 gives the table, or the caption when there is no table; index 1 gives the
        /// caption; any other index gives null.
        /// </summary>
        public override ObjectWithAttributes getChildElementAt(int index)
        {
            FOTableCaption cap  = _t_and_c.getCaption();
            FOTable        tabl = _t_and_c.getTable();

            if (index == 0)
            {
                if (tabl != null) { return tabl; }
                return cap;
            }
            else if (index == 1)
            {
                return cap;
            }

            return null;
        }

        public override BlockLevelNode createObjectOfSameClass(FRenderingContext rc)
        {
            return new FOTableAndCaption_End(rc);
        }
    }
}
