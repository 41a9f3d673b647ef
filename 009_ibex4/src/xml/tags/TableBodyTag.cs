/*
 * Handles fo:table-body as a block-level element. Its FOTableBody is attached to the nearest
 * enclosing table instead of a block container. On end, a table row still open on top of the stack
 * is popped first.
 */
using ibex4.collections;
using ibex4.formattingobjects;
using ibex4.formattingobjects.tables;
using ibex4.exceptions;
using ibex4.renderer;
using ibex4.xml;

namespace ibex4.xml.tags;


/// <summary>
///Start element, body and end body and end element are delegated to 'node'. 
/// </summary>
internal class TableBodyTag : AbstractBlockTag
{

    protected override BlockLevelNode makeBlock(FRenderingContext rc, XMLContext context, ExtendedMap<string, string> attrs)
    {
		return new FOTableBody(rc);
    }

	public override void attachChildObjectToParent(XMLContext context, BlockLevelNode block)
	{
		FOTable t = context.getContainingTable();
		if (t == null)
		{
			// A body with no enclosing table stops processing with an exception.
			throw new IbexException(block.getXMLLocation() + " Found a table-body not contained in a table");
		}
		t.addBody((FOTableBody)block);		
	}
	

    protected override void preEnd(FRenderingContext rc, XMLContext context, BlockLevelNode block)
    {
        if (context.peek() is FOTableRow)
        {
            context.pop();
        }
    }
}
