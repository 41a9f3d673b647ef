/*
 * Records a marker element without reading its content. The document is flagged as using markers,
 * and a new marker node stores the element's byte offset and, when a page sequence is open, that
 * sequence's object number. The node is added to the object on top of the context stack. The
 * content is then skipped and nothing is pushed, so the content is read later by seeking to the
 * stored offset.
 */
using ibex4.collections;
using ibex4.formattingobjects;
using ibex4.intermediateformat;
using ibex4.logical;
using ibex4.renderer;

namespace ibex4.xml.tags
{
    class MarkerTag : Tag
    {
        public override void start( FRenderingContext rc, XMLContext context, ExtendedMap<string, string> attrs,
            IFIterator Itr = null )
        {
            rc.setMarkersAreUsedInThisDocument( true );

            FOMarker node = new FOMarker( rc );
            // so that when we re-read we know exactly where to start reading from
            node.setByteOffset( context.current_itr.getOffsetOfCurrentElement() )
                .SetProperties_ZOrder_Parent( attrs, context, false );

            FOPageSequence page_sequence = rc.getCurrentPageSequence();
            if ( page_sequence != null )
            {
                node.setContainingPageSequenceObjectNumber( page_sequence.ObjectNumberInternal );
            }

            ObjectWithAttributes parent = context.peek();
            if ( parent != null )
            {
                parent.addMarker( node );
            }
            context.current_itr.skipRestOfCurrentElement();
        }
    }
}
