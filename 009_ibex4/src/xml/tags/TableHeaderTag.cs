/*
 * Handles table-header in one of two ways chosen by the table's type. A table with variable
 * headers only keeps the header's byte offset and a copy of its attributes, and the element's
 * content is skipped for now. A table with fixed headers gets a header object built from the
 * attributes, pushed onto the context stack and set as the table's header.
 */
using ibex4.collections;
using ibex4.intermediateformat;
using ibex4.exceptions;
using ibex4.formattingobjects.tables;
using ibex4.renderer;

namespace ibex4.xml.tags
{
    class TableHeaderTag : Tag
    {
        public override void start( FRenderingContext rc, XMLContext context, ExtendedMap<string, string> attrs,
            IFIterator Itr = null )
        {
            FOTable table = context.getContainingTable();
            if ( table == null )
            {
                throw new IbexException( "line " + context.current_itr.getLineNumber().ToString() +
                                " Found a table-header not contained in a table" );
            }

            if ( table is FOTableWithVariableHeaders )
            {
                ( (FOTableWithVariableHeaders) table ).setHeaderByteOffset( context.current_itr.getOffsetOfCurrentElement() )
                    .setHeaderAttributes( new ExtendedMap<string, string>( attrs ) );
                context.current_itr.skipRestOfCurrentElement();
                // Returning here means nothing is pushed for this header.
                return;
            }

            if ( table is FOTableWithFixedHeaders )
            {
                FOTableWithFixedHeaders fixed_header_table = (FOTableWithFixedHeaders) table;
                string localname = context.getLocalName();
                FOTableHeader header = new FOTableHeader( rc );
                header.SetProperties_ZOrder_Parent( attrs, context, true );
                header.updateAfterAttributesSet();
                context.push( header );
                header.setParent( table );
                fixed_header_table.setHeader( header );
            }
        }

        public override void end( FRenderingContext rc, XMLContext context )
        {
            // Pops a row left open inside the header, such as one started implicitly by a cell,
            // and then the header.
            if ( context.peek() is FOTableRow )
            {
                context.pop();
            }
            
            if ( context.peek() is FOTableHeader )
            {
                context.pop();
            }
        }
    }

}
