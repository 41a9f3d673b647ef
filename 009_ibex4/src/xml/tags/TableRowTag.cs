/*
 * Opens a table-row under the nearest table body, header or footer on the context stack. It strips
 * padding attributes that a row does not take and pushes the row so that cells join it. At the
 * end, the row's body updates rowspans from the completed row before the row is popped.
 */
using System;
using ibex4.collections;
using ibex4.intermediateformat;
using ibex4.exceptions;
using ibex4.formattingobjects.tables;
using ibex4.logging;
using ibex4.renderer;

namespace ibex4.xml.tags
{

class TableRowTag : Tag
{
    private static Type[] validParents = new Type[]
    {
        typeof( FOTableBody ), typeof( FOTableHeader ), typeof ( FOTableFooter )
    };
    private static Type[] tableParent = new Type[]
    {
        typeof( FOTableWithFixedHeaders_Collapsed_Borders ), typeof( FOTableWithFixedHeaders_Separate_Borders ), 
        typeof( FOTableWithVariableHeaders_Collapsed_Borders ), typeof( FOTableWithVariableHeaders_Separate_Borders )
    };

    /// <summary>
    /// These padding attributes are removed from a row; each one found is dropped with a warning.
    /// </summary>
    private static string[] badAttributes = new string[]
    {
        "padding", "padding-after", "padding-before", "padding-bottom", "padding-end", "padding-left",
        "padding-right", "padding-start", "padding-top"
    };

    public override void start( FRenderingContext rc, XMLContext context, ExtendedMap<string, string> attrs,
        IFIterator Itr = null )
    {
        FOTableBody fotablebody = (FOTableBody) context.getGoingBackUpStack( validParents );

        // Having no body, header or footer on the stack is a hard error.
        if ( fotablebody == null )
        {
            throw new IbexException( context.getXMLLocation() +
                                " Found a table-row not contained in a table-body" );
        }

        if ( attrs != null )
        {
            for ( int i = 0; i < badAttributes.Length; i++ )
            {
                if ( attrs.ContainsKey( badAttributes[i] ) )
                {
                    // Removal happens on the passed map itself, so the caller's attributes lose
                    // these keys as well as the row's properties.
                    attrs.Remove( badAttributes[i] );
                    Logger.getLogger().warning( context.getXMLLocation()
                                                + " row should not have attribute '" + badAttributes[i]
                                                + "', see spec page 134" );
                }
            }
        }

        FOTableRow fotablerow = new FOTableRow( rc );
        fotablerow.SetProperties_ZOrder_Parent( attrs, context, true );
        fotablebody.addRow( fotablerow );
        context.push( fotablerow );
    }

    /// <summary>
    /// Acts only when a row is on top; otherwise nothing is popped. The rowspan update runs before
    /// the pop, and only when a containing table body is found.
    /// </summary>
    public override void end( FRenderingContext rc, XMLContext context )
    {
        ibex4.logical.ObjectWithAttributes obj = context.peek();
        if ( obj is FOTableRow )
        {
            FOTableRow the_row = (FOTableRow) obj;

            FOTableBody body = context.getContainingTableBody();
            FOTable table = context.getContainingTable();
            if ( body != null )
            {
                body.UpdateRowspansAfterReadingAllCellsInRow( the_row );
            }

            context.pop();
        }
    }
}

}
