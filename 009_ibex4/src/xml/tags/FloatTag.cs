/*
 * Handles fo:float by choosing what to build from its float attribute. A value of none, or any
 * float inside static content, becomes an ordinary block, and so does before. For side floats, an
 * anchor is placed in the current container and linked both ways with a new float object. That
 * float is parented to the nearest reference area, pushed on the context stacks, and the rendering
 * context is told that floats are used.
 */
using ibex4.collections;
using ibex4.constants;
using ibex4.formattingobjects;
using ibex4.formattingobjects.inline;
using ibex4.intermediateformat;
using ibex4.interfaces;
using ibex4.logging;
using ibex4.logical;
using ibex4.regions;
using ibex4.renderer;
using ibex4.xml;

namespace ibex4.xml.tags;


/// <summary>
/// Implements 'fo:float' element
/// </summary>
internal class FloatTag : TagForElementsWhichCanBeBlockOrInline
{

    public override void start(FRenderingContext rc, XMLContext context, ExtendedMap<string, string> attrs, IFIterator Itr = null)
    {
		string floatValue = "none";
        // A missing float attribute, or no attributes at all, counts as none.
        if (attrs != null && !attrs.empty())
        {
            floatValue = attrs.get("float") ?? "none";
        }

        // Cant have a float in a static content ...
        if (context.getContainingStaticContent() != null)
        {
            Logger.getLogger().info("float element at " + context.getXMLLocation() + " cannot be contained in static-content element");
            floatValue = "none";
        }

        // Both none and before return here, before any anchor is made.
        if ("none".Equals(floatValue))
        {
            // not overriden, the float element is simply a block and we take no further action.
            generateBlockWithClass(rc, context, attrs, XSLClass.UNDEFINED);
            return;
        }

        if ("before".Equals(floatValue))
        {
            // we create a FOBlock not a FOFloatAnchor inline.
            generateBlockWithClass(rc, context, attrs, XSLClass.XSL_BEFORE_FLOAT);
            return;
        }

        // float:left|right|inside|outside|start|end| 
        ObjectWithAttributes containing = context.peek();
        IFloatAnchor anchor = null; // an anchor holds a pointer to the float in case we are iterating or changing the ordering of the nodes.
        // Directly under a flow, the anchor is wrapped in a new attribute-less block. That block
        // is registered with the containing region as an unpositioned normal block.
        if (containing is FOFlow)
        {
            FOBlock block = new FOBlock(rc);
            FOFloatAnchor_InlineLevel inl = new FOFloatAnchor_InlineLevel(rc);
            block.SetProperties_ZOrder_Parent(null, context, true);
            block.push_back(inl);
            inl.setParent(block);
            // the float needs to go inside the region body
            FORegion region = context.getContainingRegion();
            if (region != null)
            {
                region.addUnpositionedNormalBlock(block);
            }
            anchor = inl;
        }
        else if (containing is BlockOrInlineLevelNode)
        {
            BlockOrInlineLevelNode blockOrInline = (BlockOrInlineLevelNode)context.peek();
            // A container of inline children receives the anchor itself, but only if it supports
            // pushing back an inline child; otherwise anchor stays null.
            if (blockOrInline.getCanContainInlineLevelChildren())
            {
                // create <fo:block> ...< fo:float>
                if (blockOrInline is IPushbackInlineChild)
                {
                    IPushbackInlineChild destination = (IPushbackInlineChild)blockOrInline;
                    FInlineLevelNode textToStack = new FOFloatAnchor_InlineLevel(rc);
                    textToStack.SetProperties_ZOrder_Parent(attrs, context, true);
                    destination.push_back(textToStack);
                    anchor = (IFloatAnchor)textToStack;
                }
            }
            else if (blockOrInline is IPushbackBlockChild)
            {
                // a float sat inside an outer block becomes a child of the containing block.
                IPushbackBlockChild pb = (IPushbackBlockChild)blockOrInline;
                // create ... <fo:block><fo:float>
                FOBlock block = new FOBlock(rc);
                anchor = new FOFloatAnchor_InlineLevel(rc);
                // A container of blocks instead receives a new block holding the anchor, which
                // carries the float's attributes.
                block.SetProperties_ZOrder_Parent(null, context, true);
                FOFloatAnchor_InlineLevel inl = new FOFloatAnchor_InlineLevel(rc);
                inl.setParent(block);
                inl.SetProperties_ZOrder_Parent(attrs, context, false);
                block.push_back(inl);
                anchor = inl;
                pb.push_back(block);
            }
        }
        // Any other top of stack leaves no anchor. The element is then dropped without a warning,
        // and nothing is pushed.
        if (anchor == null)
        {
            return; // outer or parent object was not a suitable target - no further action taken.
        }

        FOFloatBase fo_float;
        // The values start and end map to left and right. Any unlisted value, for example top,
        // also becomes a left side float.
        if ("left".Equals(floatValue) || "start".Equals(floatValue))
        {
            fo_float = new FOFloat_Side(rc, EFloatStyle.left, floatValue);
        }
        else if ("right".Equals(floatValue) || "end".Equals(floatValue))
        {
            fo_float = new FOFloat_Side(rc, EFloatStyle.right, floatValue);
        }
        else if ("inside".Equals(floatValue))
        {
            fo_float = new FOFloat_Side(rc, EFloatStyle.inside, floatValue);
        }
        else if ("outside".Equals(floatValue))
        {
            fo_float = new FOFloat_Side(rc, EFloatStyle.outside, floatValue);
        }
        else if ("before".Equals(floatValue))
        {
            fo_float = new FOFloat_Before(rc, floatValue);
        }
        else
        {
            fo_float = new FOFloat_Side(rc, EFloatStyle.left, floatValue);
        }

        if (fo_float != null && context != null)
        {
            // Properties of the enclosing flow or static content are appended as inherited
            // attributes before the float's own attributes are set.
            AbstractFlowOrStaticContent fstatcon = context.getContainingFlowOrStaticContent();
            if (fstatcon != null)
            {
                fo_float.appendInheritedAttributes(fstatcon);
            }
        }
        fo_float.SetProperties_ZOrder_Parent(attrs, context, false);
        // The increment comes after the attributes are applied, so a z-index of 0 from the
        // attributes ends as 1.
        fo_float.z_index++; // float is above the stuff its floating on
        anchor.setFloat(fo_float);
        fo_float.setAnchor(anchor);
        ObjectWithAttributes containingRefArea = context.getContainingReferenceArea();
		// The parent is the nearest reference area on the main stack, not the anchor's container,
		// and is null if none is open.
		fo_float.setParent(containingRefArea);

        context.push(fo_float);
        rc.setFloatsUsed(true);
    }

    /// <summary>
    /// This is used for none and before. The block takes the float's attributes, is attached to its
    /// parent and is pushed on both stacks, so it behaves as an ordinary block.
    /// </summary>
    private void generateBlockWithClass(FRenderingContext rc, XMLContext context, ExtendedMap<string, string> attrs, string xsl_class)
    {
        FOBlock block = new FOBlock(rc);
        block.SetProperties_ZOrder_Parent(attrs, context, true);
		attachChildObjectToParent(context, block);
        context.push(block);
    }
}
