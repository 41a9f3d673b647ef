/*
 * Hands out a copy of a parent's child list and inserts a new child after an existing one.
 */
using ibex4.formattingobjects;

namespace ibex4.interfaces
{
	internal interface IParentOfBlockOrInlineLevelNodeList
	{
		ExtendedList<BlockOrInlineLevelNode> getCopyOfChildList();
		void insert_after(BlockOrInlineLevelNode existing,
			BlockOrInlineLevelNode newone);
	}
}
