/*
 * Replaces a retrieve-marker element with the content of a matching marker. start reads the class
 * name, boundary and position, then asks the rendering context for a marker on the current
 * physical page, passing the current page sequence's object number. If a marker with a stored
 * offset is found, the flow reader advances through that marker's content. end is empty.
 */
using ibex4.collections;
using ibex4.constants;
using ibex4.formattingobjects;
using ibex4.intermediateformat;
using ibex4.logical;
using ibex4.logging;
using ibex4.reading.ps;
using ibex4.renderer;

namespace ibex4.xml.tags;

/// <summary>
/// Handles fo:retrieve-marker.
/// </summary>
internal class RetrieveMarkerTag : Tag
{
    public override void start(FRenderingContext rc, XMLContext context, ExtendedMap<string, string>? attrs, IFIterator? Itr = null)
    {
        // A throwaway object used only to parse the attributes into properties.
        ObjectWithAttributes n = new ObjectWithAttributes(rc);
        n.createProperties(context, attrs);
        string? markerClass = n.get(Ids.RETRIEVE_CLASS_NAME).getString(n);
        string? unparsedText = n.get(Ids.RETRIEVE_BOUNDARY).getString(n);
        string? position = n.get(Ids.RETRIEVE_POSITION).getString(n);

        // With no current logical page, both page numbers stay 0.
        FLogicalPageNum targetLogical = new FLogicalPageNum(0);
        FPhysicalPageNum targetPhysical = new FPhysicalPageNum(0);
        FLogicalPage? logP = rc.GetLogicalPage();
        if (logP != null)
        {
            targetLogical = logP.getPageNumberLogical();
            targetPhysical = logP.getPageNumberPhysical();
        }

        // Any value other than the four accepted ones is replaced by first-including-carryover
        // after a warning; a null position is passed on unchanged.
        if (position != null && !"first-including-carryover".Equals(position) &&
            !"last-ending-within-page".Equals(position) &&
            !"last-starting-within-page".Equals(position) && !"first-starting-within-page".Equals(position))
        {
            Logger.getLogger().warning("The value '" + position + "' is not a valid value for the attribute 'retrieve-position");
            position = "first-including-carryover";
        }

        long objectNumber = 0;
        if (context.assembler != null && context.assembler.getCurrentPageSequence() != null)
        {
            objectNumber = context.assembler.getCurrentPageSequence().ObjectNumberInternal;
        }
        FOMarker? mark = rc.getMarker(markerClass, position, targetPhysical, unparsedText, objectNumber);
        if (mark != null)
        {
            long gotoOffset = mark.getByteOffset();
            // An offset of 0 means there is no stored content to replay, so nothing is inserted.
            if (gotoOffset > 0)
            {
                FIntermediateFormat iform = rc.getIntermediateFormat();
                MarkerIterator? miter = new MarkerIterator(iform, gotoOffset, iform.getTempFileFullPath());
                FlowReader? reader = context.flow_reader;
                if (reader != null)
                {
                    // Advancing through the MarkerIterator reads the marker's stored content into
                    // the current context.
                    reader.advance(rc, context, miter, true);
                }
            }
        }
    }

    public override void end(FRenderingContext rc, XMLContext context)
    {
    }
}
