/*
 * Adds table-column definitions to the containing table, one column per repeat of
 * number-columns-repeated. A throwaway attribute object is built only to read the repeat count and
 * any explicit column-number. Each real column then receives the full attributes, and explicit
 * numbers are assigned consecutively. The last column created is left on the context stack.
 */
using ibex4.collections;
using ibex4.intermediateformat;
using ibex4.constants;
using ibex4.exceptions;
using ibex4.formattingobjects.tables;
using ibex4.logging;
using ibex4.logical;
using ibex4.properties;
using ibex4.properties.generated;
using ibex4.renderer;

namespace ibex4.xml.tags
{
    class TableColumnTag : Tag
    {
        public override void start( FRenderingContext rc, XMLContext context, ExtendedMap<string, string> attrs, IFIterator Itr = null )
        {
            FOTable fotable = context.getContainingTable();
            if ( fotable == null )
            {
                throw new IbexException( context.getXMLLocation() + " Found a table-column not contained in a table" );
            }

            // A column found directly under a table body is still added to the table, but with a
            // warning.
            ObjectWithAttributes possible_body = context.peek();
            if ( possible_body != null )
            {
                if ( possible_body is FOTableBody )
                {
                    Logger.getLogger().warning(
                        context.getXMLLocation() +
                        " fo:table-column elements should be under the fo:table not the fo:table-body" );
                }
            }

            // Create dummy to get the number-columns-repeated.
            var dummy_col = new ObjectWithAttributes( rc );
            dummy_col.createProperties( context, attrs );
            int num_repeated = dummy_col.get( Ids.NUMBER_COLUMNS_REPEATED ).getInteger(dummy_col);

            // A zero or negative count is warned about and treated as 1, so the loop below creates
            // at least one column and col is never null when pushed.
            if ( num_repeated < 1 )
            {
                Logger.getLogger().warning( "The attribute " + Ids.names[Ids.NUMBER_COLUMNS_REPEATED] +
                                            " cannot be less than 1, using 1" );
                num_repeated = 1;
            }

            FOTableColumn col = null;
            bool use_column_number = false;
            int column_number_value = 0;

            if ( dummy_col.GetHasPropertyNotInherited( Ids.COLUMN_NUMBER ) )
            {
                use_column_number = true;
                column_number_value = dummy_col.get( Ids.COLUMN_NUMBER ).getInteger(dummy_col);
            }
            
            // make an element for each repeated column and add it to the table
            for ( int i = 0; i < num_repeated; i++ )
            {
                // make a column and a set of properties
                col = new FOTableColumn( rc );
                col.SetProperties_ZOrder_Parent( attrs, context, true );
                // The post-increment numbers the repeats in sequence: column-number 3 with two
                // repeats gives columns 3 and 4.
                if ( use_column_number )
                {
                    ( (ColumnNumberProperty) col.get( Ids.COLUMN_NUMBER ) ).setSpecified( rc, System.Convert.ToString( column_number_value++ ) );
                }
                // add it to the table
                fotable.addColumn( col );
            }
            context.push( col );
        }
    }
}
