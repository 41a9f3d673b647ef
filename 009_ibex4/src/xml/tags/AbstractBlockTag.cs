using ibex4.constants;
using ibex4.collections;
using ibex4.exceptions;
using ibex4.formattingobjects;
using ibex4.interfaces;
using ibex4.intermediateformat;
using ibex4.logging;
using ibex4.logical;
using ibex4.properties;
using ibex4.regions;
using ibex4.renderer;
using ibex4.xml;

namespace ibex4.xml.tags;


/// <summary>
/// Implements generic element start and end actions for block containers and block elements
/// which are children of flow elements.
/// </summary>

internal abstract class AbstractBlockTag : Tag
{


    /// <summary>
    /// Make the concrete block node
    /// </summary>
    /// <param name="attrs">attributes as read from the xml</param>
    /// <returns>a non null object</returns>
    protected abstract BlockLevelNode makeBlock(FRenderingContext rc, XMLContext context, ExtendedMap<string, string> attrs);

	/// <summary>
	/// Tags with specific attribute checking can override this
	/// </summary>
	/// <param name="block"></param>
	protected virtual void checkAttributesAndConfigure(BlockLevelNode block)
	{
	}


	/// <summary>
	/// When we get a block we check if it has a flow as a parent
	/// If so then that means we found children in teh flow.
	/// </summary>
	/// <param name="context"></param>
	/// <param name="block"></param>
	protected virtual void checkPositionInParent(XMLContext context, BlockLevelNode block)
	{
		if (block == null)
		{
			return;
		}
		if (block.getParent() is FOFlow)
		{
			((FOFlow)block.getParent()).setChildrenFound(true);
		}       	
	}

	/// <summary>
	/// Attach the node as a child of the nearest BlockParentNode.
	/// </summary>
	/// <param name="block"></param>
	public virtual void attachChildObjectToParent(XMLContext context, BlockLevelNode block)
	{
		// Walks upward until an ancestor can hold blocks, warning once for every unsuitable
		// ancestor passed.
		ObjectWithAttributes o = block.getParent();
		while (o != null)
		{
			if (o.getCanContainBlockLevelChildren())
			{
				((IContainBlocks)o).add(block);
				return;
			}
			// Blocks directly under a flow are not attached here; start() registers them with the
			// region instead.
			if (o is FOFlow)
			{
				return;  // quietly ignore if parent is flow
			}
			Logger.getLogger().warning("found a " + block.getDescriptionForErrorMessages() + " at " + block.getXMLLocation() + " inside a " + o.getDescriptionForErrorMessages());
			o = o.getParent();
		}
	}

	public override void start(FRenderingContext rc, XMLContext context, ExtendedMap<string, string> attrs, IFIterator Itr = null)
	{
		string name = context.getLocalName();
		BlockLevelNode block = makeBlock(rc, context, attrs);

		block.SetProperties_ZOrder_Parent(attrs, context, true);
		checkAttributesAndConfigure(block);
		block.updateAfterAttributesSet();
		// Property 144 set to "all" is only meaningful on direct flow children, so elsewhere it is
		// warned about but kept.
		string s = block.get(Ids.SPAN).getString(block);
		if ("all".Equals(s) && (!(block.getParent() is FOFlow)))
		{
			Logger.getLogger().warning("A block level element  at " + block.getXMLLocation() + " has " + Ids.names[144] + "='all'.  This should only be done on blocks which are immediately children of fo:flow blocks ");
		}
		// Pushed before the flow-name lookup so the block's own attributes are searched too.
		context.push(block);
		checkPositionInParent(context, block);
		attachChildObjectToParent(context, block);
		// Property 180 is the flow name set by FlowTag; null means the block is outside any flow,
		// which is fatal.
		Property p = context.getAttributeGoingBackUpStack(Ids.FLOW_NAME);
		if (p == null)
		{
			if (name == null)
			{
				name = "block level";
			}
			throw new IbexException(block.getXMLLocation() + " error with '" + name + "' element, cannot determine flow name, is element outside of an fo:flow element?");
		}
		block.addProperty(Ids.FLOW_NAME, p);  // copy flow name value down from contianing flow object
		if (block.getParent() is AbstractFlowOrStaticContent)
		{
			FORegion region = context.getContainingRegion();
			if (region != null)
			{
				region.addUnpositionedNormalBlock(block);
			}
		}
	}

    protected virtual void preEnd(FRenderingContext rc, XMLContext context, BlockLevelNode block)
    {

    }

	public override void end(FRenderingContext rc, XMLContext context)
	{
		ObjectWithAttributes o = context.peek();
		// Cast assumes the top of the stack is the block this tag pushed.
		preEnd(rc, context, (BlockLevelNode)o);
		context.pop();
	}

}
