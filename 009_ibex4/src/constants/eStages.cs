/*
 * Stages around the narrow part: after it, doing its last narrow block, or before that block.
 */
namespace ibex4.constants
{
	internal enum eStages
	{
		after_narrow_part,
		doing_last_narrow_block,
		before_last_narrow_block
	}
}
