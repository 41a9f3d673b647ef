/*
 * Emits a page-number-citation as an inline node in the current text destination, surrounded by
 * the folio prefix and suffix of the page sequence that contains the ref-id target. The
 * intermediate format supplies that page sequence's header. Its prefix and suffix child headers
 * give the byte offsets from which their content is read, before and after the node respectively.
 * The node is then pushed onto the context stack.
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
    class PageNumberCitationTag : TagWithFolioPrefixSupport
    {
        public override void start( FRenderingContext rc, XMLContext context, ExtendedMap<string, string> attrs,
            IFIterator Itr = null )
        {
            FInlineLevelNode node = new FOPageNumberCitation( rc );
            node.SetProperties_ZOrder_Parent( attrs, context, true );
            if ( ! node.GetHasPropertyNotInherited( Ids.REF_ID ) )
            {
                Logger.getLogger().warning( "a page-number-citation does not have a ref-id attribute" );
            }
            string refId = node.get( Ids.REF_ID ).getSpecifiedWithUnits();
            IntermediateFormatHeader header = rc.getIntermediateFormat().getPageSequenceHeaderForRefId( refId );
            // If the ref-id resolves to no page sequence header, neither the prefix nor the suffix
            // is read.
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
