/*
 * Builds the table object for a table element and fixes up tables with no body rows at the end
 * tag. makeBlock scans ahead for a retrieve-table-marker and combines that with border-collapse to
 * pick one of four table classes. A table inside a table-and-caption is handed to that wrapper
 * instead of the normal parent search.
 */
using System;
using ibex4.logging;
using ibex4.logical;
using ibex4.formattingobjects;
using ibex4.formattingobjects.tables;
using ibex4.formattingobjects.tableandcaption;
using ibex4.intermediateformat;
using ibex4.reading.ps;
using ibex4.renderer;
using ibex4.collections;

namespace ibex4.xml.tags;

internal class TableTag : AbstractBlockTag
{
    protected override BlockLevelNode makeBlock(
        FRenderingContext rc,
        XMLContext context,
        ExtendedMap<string, string>? attrs)
    {
        bool foundRetrieveTableMarker = false;
        bool useCollapsedBorderModel;
        FOTable tmp;

        // Determine whether to make an FOTableWithVariableHeaders or an
        // FOTableWithFixedHeaders...
        if (context.current_itr != null && context.current_itr is FlowIterator)
        {
            // The reader position is saved here and restored after the scan, so normal parsing
            // resumes at the same element.
            long pos = context.current_itr.Reader.getCurrentPosition();
            ScanaheadReader sar = new ScanaheadReader(rc, context.current_itr);
            // This advances the reader; the flag read next records whether a retrieve-table-marker
            // was met along the way.
            sar.AdvanceReadingAllElements(rc);
            foundRetrieveTableMarker = sar.getFoundARetrieveTableMarker();
            context.current_itr.Reader.SetCurrentPosition(pos);
        }

        // Collapsed borders are the default. Only the exact value "separate" switches models, so a
        // missing attribute or any other value keeps collapsed borders.
        useCollapsedBorderModel = true;
        if (context != null && attrs != null)
        {
            string? border_collapse = attrs.get("border-collapse");
            if ("separate".Equals(border_collapse))
            {
                useCollapsedBorderModel = false;
            }
        }

        // For example, a retrieve marker with border-collapse="separate" gives
        // FOTableWithVariableHeaders_Separate_Borders, while no marker and no attribute gives
        // FOTableWithFixedHeaders_Collapsed_Borders.
        if (foundRetrieveTableMarker)
        {
            if (useCollapsedBorderModel)
                tmp = new FOTableWithVariableHeaders_Collapsed_Borders(rc);
            else
                tmp = new FOTableWithVariableHeaders_Separate_Borders(rc);
        }
        else
        {
            if (useCollapsedBorderModel)
                tmp = new FOTableWithFixedHeaders_Collapsed_Borders(rc);
            else
                tmp = new FOTableWithFixedHeaders_Separate_Borders(rc);
        }

        return tmp;
    }

    public override void attachChildObjectToParent(XMLContext context, BlockLevelNode block)
    {
        ObjectWithAttributes parent = block.getParent();
        if (parent is FOTableAndCaption)
        {
            ((FOTableAndCaption)parent).setTable((FOTable)block);
        }
        else
        {
            base.attachChildObjectToParent(context, block);
        }
    }

    public override void end(FRenderingContext rc, XMLContext context)
    {
        object obj = context.peek();
        if (obj is FOTable)
        {
            FOTable table = (FOTable)obj;
            table.resetRowspansAtEndOfTable();
            // if there are no body elements, but a header or footer is present, make it a body...
            if (table.getRowCountInAllBodies() == 0)
            {
                // With zero body rows, any header or footer is added as a body. For fixed-header
                // tables, the header or footer slot is then cleared, so the same rows are not held
                // in both places.
                FOTableHeader? th = table.getHeader();
                FOTableFooter? tf = table.getFooter();
                if (th != null || tf != null)
                {
                    if (th != null)
                    {
                        table.addBody(th);
                        if (table is FOTableWithFixedHeaders)
                            ((FOTableWithFixedHeaders)table).setHeader(null);
                    }
                    if (tf != null)
                    {
                        table.addBody(tf);
                        if (table is FOTableWithFixedHeaders)
                            ((FOTableWithFixedHeaders)table).setFooter(null);
                    }
                }
            }
        }
        base.end(rc, context);
    }
}
