using ibex4.collections;
using ibex4.constants;
using ibex4.destinations.pdf.primitives;
using ibex4.formattingobjects.inline;
using ibex4.logical;
using ibex4.renderer;
using ibex4.utils.helpers;

namespace ibex4.destinations.pdf.writers;



/// <summary>
/// the background image for the page has been invoked wherever
/// this page was invoked, with possible default transformation
/// of translation to left, top of the container, and then the
/// image has been placed wherever that corner was moved. the
/// background-position attribute gives us x and y components
/// to move the image to from the corner
/// </summary>
internal abstract class AbstactImageInvocationWriter
{
    
    /// <summary>
    /// For a background image, an offset transform is pushed for the draw and popped afterwards, so
    /// the stack is left as it was found.
    /// </summary>
    public static void AddImageWithTransform(WriterAdapter adapter, TransformationStack tstack, 
        AbstractImageInvocation invocation,
        ObjectWithAttributes transformee,
        bool add_objects)
    {
        if (invocation.getIsBackgroundImage())
        {
            FTransform trans = TransformationHelper.makeTransform(tstack, transformee,
                transformee.allocation_offset_left_edge, transformee.allocation_offset_top_edge);
            tstack.push(trans);
        }

        PDFDictionary dict = new PDFDictionary();
        if (adapter.rc.CreatingPDFUA())
        {
            // For PDF/UA the figure carries layout attributes with a bounding box of the image's
            // scaled size.
            dict.addEntry(Names.O, new Name("Layout"));
            PrimitiveArrayExpandable bbox = new PrimitiveArrayExpandable();
            bbox.add(new PrimitiveInteger(0));
            bbox.add(new PrimitiveInteger(0));
            bbox.add(new PrimitiveInteger(invocation.getScaledWidth()));
            bbox.add(new PrimitiveInteger(invocation.getScaledHeight()));
            dict.addEntry(Names.BBOX, bbox);
        }
        using (MarkedContentScope scope = new MarkedContentScope(adapter, "Figure", invocation.getZIndex(), add_objects, "null", dict))
        {
            if (adapter.rc.CreatingPDFUA() && scope.Child != null && invocation != null)
            {
                if (transformee is FOExternalGraphic)
                {
                    string? alt = ((FOExternalGraphic)transformee).GetAlt();
                    // Missing or empty alt text falls back to the default from the settings; if
                    // that is also null, no alt entry is written.
                    if (alt == null || alt.Length == 0)
                    {

                        alt = adapter.rc.Settings.PDF_UA_DefaultImageAltValue;
                    }
                    if (alt != null)
                    {
                        scope.Child.CorrespondingPDFObject.addEntry(Names.ALT, new PrimitiveStringUnicode(scope.Child.CorrespondingPDFObject, alt));
                    }
                }
            }
            adapter.addObject(tstack.peek(), invocation, invocation.getZIndex(), add_objects);
        }
        if (invocation.getIsBackgroundImage())
        {
            tstack.pop();
        }
    }

    /// <summary>
    /// Unlike image xobjects, only one transparency group per image rather than per container. A container,
    /// would most commonly be the entirety of the page, but could be a block in the page.
    /// </summary>
    /// <param name="rc"></param>
    public static PDFTransparencyGroupXObject createXObjectAndMaybeTransparencyGroup(FRenderingContext rc, LogicalImage image)
    {
        PDFTransparencyGroupXObject maybeTransparencyGroup = null;
        FRenderingContext dest = rc;

        dest.createImageXObjectIfNeeded(image);

        if (image.getUseTransparencyGroup())
        {
            maybeTransparencyGroup = dest.getTransparencyGroupForImage(image);
            dest.setImageToXObjectMapping(image, maybeTransparencyGroup);
        }
        else
        {
            dest.setImageToXObjectMapping(image, image.getXObject());
        }

        return maybeTransparencyGroup;
    }

    /// <summary>
    /// A group name wins over the image's XObject name; returns null if neither exists.
    /// </summary>
    public static Name getImageNamePointer(LogicalImage image, PDFTransparencyGroupXObject? group)
    {
        Name pointer = null;

        if (group == null)
        {
            if (image != null)
            {
                XObject? xob = image.getXObject();
                if (xob != null)
                {
                    pointer = xob.getName();
                }
            }
        }
        else
        {
            pointer = group.getName();
        }
        return pointer;
    }
}
