/*
 * Handles the case where the caption comes before the table. first, remove_first and child access
 * all put the caption first. remove_first clears each child from the block as it returns it, so
 * repeated calls give the caption, then the table, then null.
 */
using ibex4.formattingobjects.tables;
using ibex4.renderer;
using ibex4.layout;
using ibex4.logical;

namespace ibex4.formattingobjects.tableandcaption
{
    /// <summary>
    /// handles FOTableAndCaption_Before, where the caption comes before the table
    /// </summary>
    internal class SolutionHelperAdaptor_FOTableAndCaption_Before : SolutionHelperAdaptor_FOTableAndCaption
    {
        public SolutionHelperAdaptor_FOTableAndCaption_Before(FOTableAndCaption_Before block) : base(block) { }

        public override BlockLevelNode createObjectOfSameClass(FRenderingContext rc)
        {
            return new FOTableAndCaption_Before(rc);
        }
        
        public override ObjectWithAttributes first()
        {
            FOTableCaption c = this._t_and_c.getCaption();

            if (c != null)
            {
                return c;
            }
            FOTable t = this._t_and_c.getTable();
            if (t != null)
            {
                return t;
            }
            return null;
        }

        public override int getChildElementsSize()
        {
            return _t_and_c.size();
        }
        
        public override ObjectWithAttributes remove_first()
        {
            FOTableCaption c = this._t_and_c.getCaption();

            if (c != null)
            {
                // Cleared on the block so the next call reaches the table.
                _t_and_c.setCaption(null);
                return c;
            }
            FOTable t = this._t_and_c.getTable();
            if (t != null)
            {
                _t_and_c.setTable(null);
                return t;
            }
            return null;
        }

        public override ObjectWithAttributes getChildElementAt(int index)
        {
            FOTableCaption c = this._t_and_c.getCaption();
            FOTable t = this._t_and_c.getTable();
            // With no caption, index 0 falls back to the table, so with only a table both indexes
            // return it.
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
