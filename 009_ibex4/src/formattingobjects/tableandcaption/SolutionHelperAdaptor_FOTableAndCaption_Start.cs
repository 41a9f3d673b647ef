/*
 * Handles the start-side case with the caption first. Splitting and the null first and
 * remove_first come from the horizontal base.
 */
using ibex4.formattingobjects.tables;
using ibex4.layout;
using ibex4.logical;
using ibex4.renderer;

namespace ibex4.formattingobjects.tableandcaption
{
    /// <summary>
    /// handles FOTableAndCaption_Start
    /// </summary>
    internal class SolutionHelperAdaptor_FOTableAndCaption_Start : SolutionHelperAdaptor_FOTableAndCaption_horizontal
    {

        public SolutionHelperAdaptor_FOTableAndCaption_Start(FOTableAndCaption_Start block) : base(block) { }

        public override BlockLevelNode createObjectOfSameClass(FRenderingContext rc)
        {
            return new FOTableAndCaption_Start(rc);
        }

        public override ObjectWithAttributes getChildElementAt(int index)
        {
            FOTableCaption c = this._t_and_c.getCaption();
            FOTable t = this._t_and_c.getTable();
            // With no caption, index 0 returns the table, and index 1 returns it as well.
            if (index==0)
            {
                if (c!= null)
                {
                    return c;
                }
                return t;
            }

            if (index==1)
            {
                return t;
            }
            return null;
        }
    }
}
