using System;
using AreaStack = ibex4.collections.AreaStack;
using ObjectWithAttributes = ibex4.logical.ObjectWithAttributes;
using FOTableCell = ibex4.formattingobjects.tables.FOTableCell;
using FOTable = ibex4.formattingobjects.tables.FOTable;

namespace ibex4.destinations.pdf.writers
{
    /// <summary>
    /// Simple helper for the situation that some borders must be
    /// drawn with Normal content while others, dependant on requirements, must
    /// be drawn with TableBorders content.
    /// <para/>
    /// When the candidate order of arbitration to draw borders has reached a point 
    /// that is indeterminate, answer yes to say that full borders are to be drawn.
    /// This occurs in the Normal rendering pass only.
    /// </summary>
    class BorderEval
    {
        private BorderEval()
        {
        }

        /// <returns>true if candidate is part of a single border table</returns>
        public static Boolean getIsBackgroundOnly(AreaStack stack, ObjectWithAttributes candidate)
        {
            // A null candidate is treated as belonging to the table-borders pass.
            if (candidate == null) { return true; }


            // Fix for IBEX-21
            // Cell borders (and backgrounds) MUST be drawn with the TableBorders content - otherwise they're drawn in the wrong order
            // Collapsed borders (and backgrounds) on a table MUST be drawn with TableBorders - they surround the cells
            // Separated borders on a table (and backgrounds) MUST be drawn with Normal content - again, otherwise they're drawn in the wrong order

            if (candidate is FOTableCell)
            {
                // Table cells always return true here.
                return true;
            }



            // Tables with separated borders return false. Collapsed tables and everything else
            // return true.
            if (candidate is FOTable && ((FOTable)candidate).getBordersAreCollapsed() == false)
            {
                return false;
            }


            return true;
        }
    }
}
