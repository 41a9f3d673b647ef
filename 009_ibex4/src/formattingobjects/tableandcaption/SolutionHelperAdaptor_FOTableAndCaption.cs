/*
 * Lets layout treat a table-and-caption as a block made of up to two children: its caption and its
 * table. Subclasses fix the order of those children and how they are taken off. The base class
 * gives a TableAndCaptionSplittingSolution for the whole object, treats a caption as unsplittable,
 * and, during parsing, stores a caption or table child in the head.
 */
using ibex4.exceptions;
using ibex4.formattingobjects.tables;
using ibex4.layout;
using ibex4.logical;
using ibex4.renderer;

namespace ibex4.formattingobjects.tableandcaption
{
    /// <summary>
    /// root class for the classes that manage 
    /// FOTableAndCaptionBefore, FOTableAndCaptionStart, FOTableAndCaptionEnd, FOTableAndCaptionAfter.
    /// </summary>
    internal abstract class SolutionHelperAdaptor_FOTableAndCaption : SolutionHelperAdaptor
    {
        protected FOTableAndCaption _t_and_c;
        /// <summary>
        /// Taken once at construction; later setTable calls on the block do not update this field.
        /// </summary>
        protected FOTable _inner_table;

        public SolutionHelperAdaptor_FOTableAndCaption(FOTableAndCaption block) : base(block)
        {
            this._t_and_c = block;
            
            // With a null block the inner table stays null, and first returns null.
            if (_t_and_c != null)
            {
                _inner_table = _t_and_c.getTable();
            }
        }

        public override bool empty()
        {
            return _t_and_c.empty();
        }

        /// <summary>
        /// returns the first child of the inner table
        /// </summary>
        public override ObjectWithAttributes first() {
            // Returns the inner table's first child rather than the caption or the table.
            if (_inner_table == null)
            {
                return null;
            }
            return _inner_table.first();
        }

        public override ObjectWithAttributes remove_first() {
            if (_inner_table == null)
            {
                return null;
            }
            return _inner_table.first();
        }


        public override void addChildElementToHeadElement(BlockLevelNode head, ObjectWithAttributes child)
        {
            // Any other head or child type is ignored.
            if (!(head is FOTableAndCaption && (child is tables.FOTableCaption || child is FOTable)))
            {
                return;
            }
            FOTableAndCaption foBln = (FOTableAndCaption)head;
            if (child is FOTableCaption)
            {
                foBln.setCaption((FOTableCaption)child); 
            } else if (child is FOTable)
            {
                foBln.setTable((FOTable)child); 
            }
        }

        public override FSolution getClassSpecificSolution()
        {
            return new TableAndCaptionSplittingSolution(_t_and_c);
        }

        public override bool getTypeCannotBeSplit(ObjectWithAttributes obj)
        {
            // A caption is never split; every other type is left to the base rule.
            if (obj is FOTableCaption)
            {
                return true;
            }
            
            return base.getTypeCannotBeSplit(obj);
        }

        public override int getChildElementsSize()
        {
            return _t_and_c.size();
        }
    }
}
