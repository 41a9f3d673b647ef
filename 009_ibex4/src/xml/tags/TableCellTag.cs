/*
 * Places a table-cell into the row structure of its table body, header or footer. A cell with no
 * open row gets an implicit row that is created and pushed. starts-row closes the current row and
 * opens a new one. ends-row marks the cell so that its end also pops the row and updates the
 * body's rowspan bookkeeping. Each cell is given its column through the row, reports its highest
 * column to the table and stays on the context stack until its end.
 */
using System;
using ibex4.collections;
using ibex4.intermediateformat;
using ibex4.constants;
using ibex4.exceptions;
using ibex4.formattingobjects;
using ibex4.formattingobjects.tables;
using ibex4.logical;
using ibex4.renderer;

namespace ibex4.xml.tags
{
    class TableCellTag : Tag
    {
        /// <summary>
        /// These are the stack types that can own a cell's row; the nearest one found becomes the
        /// body the row is added to.
        /// </summary>
        private static Type[] validParents = new Type[]
        {
            typeof ( FOTableBody ), typeof ( FOTableHeader ), typeof ( FOTableFooter )
        };
        private static Type[] rowTypes = new Type[]{ typeof( FOTableRow ) };
        private static Type[] tableTypes = new Type[]
        {
            typeof ( FOTableWithFixedHeaders_Collapsed_Borders ), typeof ( FOTableWithFixedHeaders_Separate_Borders ),
            typeof ( FOTableWithVariableHeaders_Collapsed_Borders ), typeof ( FOTableWithVariableHeaders_Separate_Borders ),
            typeof( FOTableBody ), typeof ( FOTableHeader ), typeof ( FOTableFooter )
        };
        

        /// <summary>
        /// Creates a row with no attributes for cells that need one, parents it to the current top
        /// of the stack and appends it to the body; the caller pushes it.
        /// </summary>
        private FOTableRow startNewRow( FRenderingContext rc, XMLContext context, FOTableBody body )
        {
            FOTableRow rowAlone = new FOTableRow( rc );
            rowAlone.SetProperties_ZOrder_Parent( null, context, true );
            rowAlone.setParent( context.peek() );
            body.addRow( rowAlone );
            return rowAlone;
        }


        public override void start( FRenderingContext rc, XMLContext context, ExtendedMap<string, string> attrs,
            IFIterator Itr = null )
        {
            bool new_row = false;
            
            FOTableBody existing_body = (FOTableBody) context.getGoingBackUpStack( validParents );
            if ( existing_body == null )
            {
                // A cell with no body, header or footer on the stack is a hard error, not a
                // warning.
                throw new IbexException( context.getXMLLocation() +
                                " Found a table-cell not contained in a table-body or table-header or table-footer" );
            }

            FOTableRow goBackToTableRow = (FOTableRow) context.getGoingBackUpStack( rowTypes, tableTypes );
            if( goBackToTableRow == null )
            {
                new_row = true;
                goBackToTableRow = startNewRow( rc, context, existing_body );
                context.push( goBackToTableRow );
            }

            
            FOTableCell new_cell = new FOTableCell( rc );
            new_cell.SetProperties_ZOrder_Parent( attrs, context, true );

            // With the RowKeepImpliesCellKeep setting, a cell spanning more than one row inherits
            // its row's own keep-together unless the cell sets one itself.
            if( rc.Settings.RowKeepImpliesCellKeep && new_cell.getRowspan() > 1 && goBackToTableRow != null)
            {
                if( goBackToTableRow.GetHasPropertyNotInherited( Ids.KEEP_TOGETHER )
                    && ! new_cell.GetHasPropertyNotInherited( Ids.KEEP_TOGETHER ) )
                {
                    new_cell.setProperty( Ids.KEEP_TOGETHER, goBackToTableRow.get( Ids.KEEP_TOGETHER ) );
                }
            }
            // starts-row on a cell in a row that was not just created ends that row: the row on
            // top is popped and a fresh one is started, so cells A and then B with starts-row end
            // up in two rows. When starts-row does this, the cell is not also marked as ending its
            // row.
            if ( new_cell.get( Ids.STARTS_ROW ).getSpecifiedEquals( "true" ) && ! new_row )
            {
                context.pop();
                goBackToTableRow = startNewRow( rc, context, existing_body );
                context.push( goBackToTableRow );
            }
            else if ( new_cell.get( Ids.ENDS_ROW ).getSpecifiedEquals( "true" ) )
            {
                new_cell.setCellEndedRow( true );
            }
            new_cell.setParent( context.peek() );

            goBackToTableRow.addSettingColumnNumber( new_cell );

            FOTable fotable = context.getContainingTable();
            if ( fotable != null )
            {
                // The zero-based highest column plus one is a column count: a value of 3 reports 4
                // to the table.
                int highestColumnNumber = new_cell.getColumnNumberHighestZeroBased() + 1;
                fotable.updateHighestColumnNumberDiscovered( highestColumnNumber );
            }

            context.push( new_cell );
        }

        public override void end( FRenderingContext rc, XMLContext context )
        {
            FOTableCell cell = (FOTableCell) context.peek();
            context.pop();
            
            // Only a cell that ended its row also pops the row. It then lets the row's body update
            // rowspans, since all cells of that row have been read.
            if ( cell.getEndedRow() )
            {
                ObjectWithAttributes object_with_attributes = context.peek();
                context.pop();
                if ( object_with_attributes is FOTableRow )
                {
                    FOTableRow row = (FOTableRow) object_with_attributes;
                    ObjectWithAttributes parent = row.getParent();
                    if ( parent is FOTableBody )
                    {
                        FOTableBody body = (FOTableBody) parent;
                        body.UpdateRowspansAfterReadingAllCellsInRow(row);
                    }
                }
            }
        }
    }

}
