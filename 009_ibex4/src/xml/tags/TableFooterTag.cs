/*
 * Handles table-footer according to the containing table's type. For a table with variable
 * headers, the footer is not built here. Its byte offset and a copy of its attributes are stored
 * on the table, and its content is skipped. For a table with fixed headers, a footer object is
 * built from the attributes, pushed onto the context stack and attached to the table.
 */
using ibex4.collections;
using ibex4.intermediateformat;
using ibex4.exceptions;
using ibex4.formattingobjects.tables;
using ibex4.renderer;

namespace ibex4.xml.tags
{
    class TableFooterTag : Tag
    {
        public override void start( FRenderingContext rc, XMLContext context, ExtendedMap<string, string> attrs,
            IFIterator Itr = null )
        {
            FOTable table = context.getContainingTable();
            if ( table == null )
            {
                throw new IbexException( "line " + context.current_itr.getLineNumber().ToString() +
                                " Found a table-footer not contained in a table" );
            }

            if ( table is FOTableWithVariableHeaders )
            {
                ( (FOTableWithVariableHeaders) table ).setFooterByteOffset( context.current_itr.getOffsetOfCurrentElement() )
                    .setFooterAttributes( new ExtendedMap<string, string>( attrs ) );
                context.current_itr.skipRestOfCurrentElement();
                // Returning here means nothing is pushed for this footer.
                return;
            }

            if ( table is FOTableWithFixedHeaders )
            {
                FOTableWithFixedHeaders fixed_header_table = (FOTableWithFixedHeaders) table;
                string localname = context.getLocalName();
                FOTableFooter footer = new FOTableFooter( rc );
                footer.SetProperties_ZOrder_Parent( attrs, context, true );
                footer.updateAfterAttributesSet();
                context.push( footer );
                footer.setParent( table );
                fixed_header_table.setFooter( footer );
            }
        }

        public override void end( FRenderingContext rc, XMLContext context )
        {
            // A row still on top, such as an implicit one opened by a cell, is popped before the
            // footer itself.
            if ( context.peek() is FOTableRow )
            {
                context.pop();
            }
            
            if ( context.peek() is FOTableFooter )
            {
                context.pop();
            }
        }
    }
}
