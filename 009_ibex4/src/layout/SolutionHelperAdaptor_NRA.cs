/*
 * Adapts a NormalFlowReferenceArea so generic splitting code can read, remove and append its child
 * blocks through SolutionHelperAdaptor calls. Reads and removals go straight to the wrapped area.
 * first and remove_first return null on an empty area instead of calling into it. Float objects
 * are reported as unsplittable. New heads are fresh NormalFlowReferenceAreas, and the
 * class-specific solution splits the same wrapped area.
 */
using ibex4.formattingobjects;
using ibex4.logical;
using ibex4.regions;
using ibex4.renderer;

namespace ibex4.layout;

internal class SolutionHelperAdaptor_NRA (NormalFlowReferenceArea block) : SolutionHelperAdaptor (block)
{
	NormalFlowReferenceArea _nfra = block;

	public override bool updateUnpositionedBlockList () {
		return true;
	}

	public override bool empty()
	{
		return _nfra.empty();
	}

	public override ObjectWithAttributes first()
	{
		return !_nfra.empty() ? _nfra.first() : null;
	}

	public override int getChildElementsSize()
	{
		return _nfra.size();
	}

	public override ObjectWithAttributes getChildElementAt(int index)
	{
		return (ObjectWithAttributes) _nfra.getAt(index);
	}

	public override ObjectWithAttributes remove_first()
	{
		return !_nfra.empty() ? (ObjectWithAttributes) _nfra.remove_first() : null;
	}

	public override bool getTypeCannotBeSplit (ObjectWithAttributes obj) {
		return obj is FOFloatBase;
	}

	public override BlockLevelNode createObjectOfSameClass(FRenderingContext rc)
	{
		return new NormalFlowReferenceArea (rc);
	}

	public override void addChildElementToHeadElement(BlockLevelNode head, ObjectWithAttributes child)
	{
		// Heads of another class, and children that are not block-level nodes, are dropped without
		// any error.
		if  (!(head is NormalFlowReferenceArea) || !(child is BlockLevelNode))
			return;
		else
			((NormalFlowReferenceArea)head).push_back ((BlockLevelNode)child);
	}

	///// SolutionCreator /////

	public override FSolution getClassSpecificSolution () {
		return new NormalFlowReferenceAreaSplittingSolution (_nfra);
	}
}
