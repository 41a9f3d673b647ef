/*
 * Replays footnote-separator static content stored at an intermediate-format header. A
 * StaticContentReader initialises from the header and, if that succeeds, reads all elements before
 * the root node is returned. If it fails, the byte offset is logged and null is returned.
 */
using ibex4.formattingobjects;
using ibex4.logging;
using ibex4.reading;
using ibex4.reading.ps;
using ibex4.renderer;
using ibex4.xml;
namespace ibex4.intermediateformat;

internal abstract class XMLReplayHeader
{

    public static AbstractFlowOrStaticContent getNodesFromFootnoteSeparatorStaticContent(FRenderingContext rc, IntermediateFormatHeader header)
    {
        StaticContentReader reader = new StaticContentReader(rc, header);
        AbstractFlowOrStaticContent initial_fo = reader.initialise(null);
        if (initial_fo == null)
        {
            Logger.getLogger().info("failed to read static-content(xsl-footnote-separator) from byte offset " + header.byte_offset);
            return initial_fo;
        }
        reader.AdvanceReadingAllElements(rc);
        return initial_fo;
    }
}
