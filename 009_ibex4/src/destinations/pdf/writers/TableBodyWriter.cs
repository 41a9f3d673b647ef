/*
 * Writes a table body. After ids and index keys are collected, it pushes allocation and content
 * transforms and flags the first row of the first body and the last row of the last body. It then
 * writes the body's row collection with the current pass type. Both flags are cleared on every row
 * before being set, so a row written again gets fresh values.
 */
using System;
using AreaStack = ibex4.collections.AreaStack;
using TransformationStack = ibex4.collections.TransformationStack;
using ObjectWithAttributes = ibex4.logical.ObjectWithAttributes;
using EPassType = ibex4.constants.EPassType;

using FOTableBody = ibex4.formattingobjects.tables.FOTableBody;
using FOTableRow = ibex4.formattingobjects.tables.FOTableRow;

namespace ibex4.destinations.pdf.writers
{
    class TableBodyWriter : IDCollector, ibex4.interfaces.IPDFWriter
    {
        public void Write(WriterAdapter adapter,
                                AreaStack stack,
                                TransformationStack tstack,
                                Object obj,
                                bool add_objects,
                                EPassType pass_type)
        {
            FOTableBody tb = obj as FOTableBody;
            if (tb == null) { return; }

            CollectIdsAndIndexKeys(adapter, stack, tstack, tb, add_objects);

            using (new PushAllocationTransform(tstack, tb))
            {
                using (new PushContentTransform(tstack, tb))
                {

                    // Example: in a 3-row body that is both the first and the last body, row 0
                    // gets bIsFirstRow and row 2 gets bIsLastRow. In a 1-row body like that, the
                    // single row gets both flags.
                    if (!tb.empty())
                    {
                        int num_rows = tb.size();
                        int row = 0;
                        foreach (FOTableRow fotr in tb)
                        {
                            fotr.bIsFirstRow = false;
                            fotr.bIsLastRow = false;

                            if (tb.bIsFirstBody && row == 0)
                            {
                                fotr.bIsFirstRow = true;
                            }

                            if (tb.bIsLastBody && row + 1 == num_rows)
                            {
                                fotr.bIsLastRow = true;
                            }

                            row++;
                        }
                    }


                    // Rows are written from getRowCollection, while the flags were set by
                    // iterating the body itself.
                    WriterFactory.WriteEnumerable(adapter, stack, tstack,
                        tb.getRowCollection(), add_objects, pass_type);

                }
            }

        }
    }
}
