/*
 * Handles the case where the table comes before the caption. Child access, first and remove_first
 * all put the table first. remove_first detaches what it returns from the block, so repeated calls
 * give the table, then the caption, then null.
 */
using ibex4.formattingobjects.tables;
using ibex4.layout;
using ibex4.logical;
using ibex4.renderer;

namespace ibex4.formattingobjects.tableandcaption
{
    /// <summary>
    /// handles FOTableAndCaption_After, where the table comes before the caption
    /// </summary>
    internal class SolutionHelperAdaptor_FOTableAndCaption_After : SolutionHelperAdaptor_FOTableAndCaption
    {
        public SolutionHelperAdaptor_FOTableAndCaption_After(FOTableAndCaption_After block) : base(block) { }

        public override BlockLevelNode createObjectOfSameClass(FRenderingContext rc)
        {
            return new FOTableAndCaption_After(rc);
        }

        public override ObjectWithAttributes getChildElementAt(int index)
        {
            FOTableCaption c = this._t_and_c.getCaption();
            FOTable t = this._t_and_c.getTable();
            // If there is no table, index 0 falls back to the caption, so with only a caption both
            // index 0 and index 1 return it.
            if (index==0)
            {
                if (t!= null)
                {
                    return t;
                }
                return c;
            }

            if (index==1)
            {
                return c;
            }
            return null;
        }


        public override ObjectWithAttributes first() 
        {
            FOTable t = this._t_and_c.getTable();

            if (t != null)
            {
                return t;
            }
            FOTableCaption c = this._t_and_c.getCaption();
            if (c != null)
            {
                return c;

            }

            return null;
        }

        public override ObjectWithAttributes remove_first() {
            FOTable t = this._t_and_c.getTable();
            if (t != null)
            {
                // Cleared on the block so the next call moves on to the caption.
                _t_and_c.setTable(null);
                return t;
            }
            FOTableCaption c = this._t_and_c.getCaption();
            if (c != null)
            {
                _t_and_c.setCaption(null);
                return c;
            }
            return null;
        }
    }
}
