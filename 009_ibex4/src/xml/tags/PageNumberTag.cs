/*
 * Emits a page-number inline node bracketed by the current folio prefix, inserted when the element
 * starts, and the current folio suffix, inserted when it ends.
 */
using ibex4.collections;
using ibex4.formattingobjects.inline;
using ibex4.intermediateformat;
using ibex4.logical;
using ibex4.renderer;

namespace ibex4.xml.tags
{
    class PageNumberTag : TagWithFolioPrefixSupport
    {
        public override void start( FRenderingContext rc, XMLContext context, ExtendedMap<string, string> attrs,
            IFIterator Itr = null )
        {
            // The prefix is inserted before the node is created and appended, so it comes before
            // the page number in the text.
            FolioPrefixHelper.insertFolioPrefix( rc, context );
            FInlineLevelNode node = new FOPageNumber( rc );
            node.SetProperties_ZOrder_Parent( attrs, context, true );
            appendInlineToCurrentTextDestination( context, node );
            context.push( node );
        }


        public override void end( FRenderingContext rc, XMLContext context )
        {
            base.end( rc, context );
            FolioPrefixHelper.insertFolioSuffix( rc, context );
        }
    }
}
