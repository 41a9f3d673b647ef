/*
 * Writes a table row. It records ids and index keys and opens a marked-content scope with the
 * row's tag, "TR" being the default passed to GetTag. Then it writes each cell through
 * WriterFactory under the row's allocation and content transforms, with the same pass type. The
 * scope's flag is true only in the Normal pass. In PDF/UA output, the row's structure object is
 * given a number and an ID string allocated from the rendering context.
 */
using System;
using AreaStack = ibex4.collections.AreaStack;
using TransformationStack = ibex4.collections.TransformationStack;
using ObjectWithAttributes = ibex4.logical.ObjectWithAttributes;
using EPassType = ibex4.constants.EPassType;

using FOTableRow = ibex4.formattingobjects.tables.FOTableRow;
using FOTableCell = ibex4.formattingobjects.tables.FOTableCell;

namespace ibex4.destinations.pdf.writers
{
    class TableRowWriter : IDCollector, ibex4.interfaces.IPDFWriter
    {
        public void Write(WriterAdapter adapter,
                          AreaStack stack,
                          TransformationStack tstack,
                          Object obj,
                          bool add_objects,
                          EPassType PassType)
        {
            if (!(obj is FOTableRow)) { return; }
            FOTableRow tr = (FOTableRow)obj;

            CollectIdsAndIndexKeys(adapter, stack, tstack, tr, add_objects);

            string tagName = tr.GetTag(adapter.rc, "TR");

            // Cells are written in every pass; only the scope's flag depends on the pass being
            // Normal.
            using(MarkedContentScope mcScope = new MarkedContentScope(adapter, tagName, tr.z_index, (PassType == EPassType.Normal), tr.XmlLang, null, null))
            {
                if ((adapter.rc.CreatingPDFUA() == true) && (mcScope.Child != null))
                {
                    // The object must have a number before AllocateNextTHID uses that number to
                    // build the ID.
                    mcScope.Child.CorrespondingPDFObject.setNumberIfZero(adapter.rc);
                    string thID = adapter.rc.AllocateNextTHID(mcScope.Child.CorrespondingPDFObject.getNumber());
                    mcScope.Child.CorrespondingPDFObject.addEntry(Names.ID, new ibex4.destinations.pdf.primitives.PrimitiveString(mcScope.Child.CorrespondingPDFObject, thID));




                }               
                using (new PushAllocationTransform(tstack, tr))
                {
                    using (new PushContentTransform(tstack, tr))
                    {
                            // Each child is cast to FOTableCell and sent through WriterFactory
                            // with the row's pass type.
                            foreach(FOTableCell cell in tr)
                            {
                                WriterFactory.Write(adapter, stack, tstack, cell, add_objects, PassType);
                            }
                    }
                }
            }
        }
    }
}
