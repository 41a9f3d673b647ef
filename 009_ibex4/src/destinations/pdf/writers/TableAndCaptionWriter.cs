/*
 * Writes a table-and-caption element. Its ids are collected first. Then, inside its allocation and
 * content transforms, the table is written before the caption, and the caption is wrapped in a
 * marked-content scope using the element's tag (default Caption) and language.
 */
using ibex4.collections;
using ibex4.constants;
using ibex4.destinations.pdf.primitives;
using ibex4.formattingobjects.tables;
using ibex4.formattingobjects.tableandcaption;
using ibex4.logical;
using ibex4.renderer;
using ibex4.formattingobjects;
using ibex4.interfaces;
using ibex4.layout;
using ibex4.utils.helpers;

namespace ibex4.destinations.pdf.writers;




/// <summary>
/// Writes a table together with its caption.
/// </summary>   
internal class TableAndCaptionWriter : IDCollector, IPDFWriter
{
     
    public void Write(WriterAdapter adapter, AreaStack stack, TransformationStack tstack, object obj, bool add_objects, EPassType pass_type)
    {
        FOTableAndCaption tableAndCaption = (FOTableAndCaption)obj;
        // The direct cast throws for a wrong type, so this check only stops a null object.
        if (tableAndCaption == null)
        {
            return;
        }

        CollectIdsAndIndexKeys(adapter, stack, tstack, tableAndCaption, add_objects);

        using (PushAllocationTransform p = new PushAllocationTransform(tstack, tableAndCaption))
        {
            using (PushContentTransform q = new PushContentTransform(tstack, tableAndCaption))
            {
                FOTableCaption? caption = tableAndCaption.getCaption();
                FOTable? table = tableAndCaption.getTable();
                if (table != null)
                {
                    // Table content is emitted before the caption's, and each part is skipped when
                    // absent.
                    WriterFactory.Write(adapter, stack, tstack, table, add_objects, pass_type);
                }
                if (caption != null)
                {
                    string captionTag = tableAndCaption.GetTag(adapter.rc, "Caption");
                    // Only the caption gets a scope here; the table writer opens its own Table
                    // scope when it runs.
                    using (MarkedContentScope captionScope = new MarkedContentScope(adapter, captionTag, tableAndCaption.z_index, add_objects, tableAndCaption.XmlLang))
                    {

                        WriterFactory.Write(adapter, stack, tstack, caption, add_objects, pass_type);
                    }
                }
            }
        }
    }
}
