/*
 * Turns a page-number-citation-last element into an inline node in the current text destination.
 * The node is framed by the folio prefix and folio suffix of the page sequence that holds the
 * ref-id target. Prefix content is read before the node is appended and suffix content after it,
 * which fixes their order in the text. The node is left on top of the context stack.
 */
using ibex4.collections;
using ibex4.constants;
using ibex4.formattingobjects.inline;
using ibex4.intermediateformat;
using ibex4.logging;
using ibex4.logical;
using ibex4.renderer;

namespace ibex4.xml.tags
{
    class PageNumberCitationLastTag : TagWithFolioPrefixSupport
    {
        public override void start( FRenderingContext rc, XMLContext context, ExtendedMap<string, string> attrs,
            IFIterator Itr = null )
        {
            FInlineLevelNode node = new FOPageNumberCitationLast( rc );
            node.SetProperties_ZOrder_Parent( attrs, context, true );
            // A missing ref-id only produces a warning; the lookup below still runs with whatever
            // value the property reports.
            if ( ! node.GetHasPropertyNotInherited( Ids.REF_ID ) )
            {
                Logger.getLogger().warning( "a page-number-citation-last does not have a ref-id attribute" );
            }
            string refId = node.get( Ids.REF_ID ).getSpecifiedWithUnits();
            IntermediateFormatHeader header = rc.getIntermediateFormat().getPageSequenceHeaderForRefId( refId );
            // When no header is found for the ref-id, no prefix or suffix is read and the node is
            // emitted alone.
            if ( header != null )
            {
                IntermediateFormatHeader prefix_header =
                    FIntermediateFormat.getChildFolioPrefixHeader( header );
                if ( prefix_header != null )
                {
                    readXMLFromFolioPrefix( rc, prefix_header.byte_offset, context );
                }
            }
            appendInlineToCurrentTextDestination( context, node );
            if ( header != null )
            {
                IntermediateFormatHeader suffix_header =
                    FIntermediateFormat.getChildFolioSuffixHeader( header );
                if ( suffix_header != null )
                {
                    readXMLFromFolioSuffix( rc, suffix_header.byte_offset, context );
                }
            }
            context.push( node );
        }
    }
}
