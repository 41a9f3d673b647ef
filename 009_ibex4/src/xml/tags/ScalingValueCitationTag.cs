/*
 * Creates a scaling-value-citation inline node from the attributes, appends it to the current text
 * destination and pushes it onto the context stack. Unlike the page-number citations, it reads no
 * folio prefix or suffix.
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
    class ScalingValueCitationTag : Tag
    {
        public override void start( FRenderingContext rc, XMLContext context, ExtendedMap<string, string> attrs,
            IFIterator Itr = null )
        {
            FInlineLevelNode node = new FOScalingValueCitation( rc );
            node.SetProperties_ZOrder_Parent( attrs, context, true );
            // A missing ref-id only produces a warning.
            if ( ! node.GetHasPropertyNotInherited( Ids.REF_ID ) )
            {
                Logger.getLogger().warning( "a scaling-value-citation does not have a ref-id attribute" );
            }
            string refId = node.get( Ids.REF_ID ).getSpecifiedWithUnits();
            appendInlineToCurrentTextDestination( context, node );
            context.push( node );
        }
    }
}
