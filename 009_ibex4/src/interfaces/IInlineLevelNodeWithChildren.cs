/*
 * Returns an inline node's children as a list of block or inline nodes.
 */
using ibex4.formattingobjects;

namespace ibex4.interfaces
{
	internal interface IInlineLevelNodeWithChildren
	{
		ExtendedList<BlockOrInlineLevelNode> getChildren();
	}
}
