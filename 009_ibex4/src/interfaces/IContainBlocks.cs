/*
 * Implemented by containers that accept block-level nodes through add.
 */
using ibex4.formattingobjects;

namespace ibex4.interfaces
{
	internal interface IContainBlocks
	{
		void add(BlockLevelNode block);
	}
}
