using ibex4.collections;
using ibex4.constants;
using ibex4.formattingobjects;
using ibex4.formattingobjects.inline;
using ibex4.interfaces;
using ibex4.logical;
using ibex4.properties;
using ibex4.properties.generated;
using ibex4.renderer;

namespace ibex4.layout
{
	internal class LeaderPlacer : AbstractInlinePlacer
	{
		public LeaderPlacer() : base(Behaviours.leader) { }

		/// <summary>
		/// A leader that would overflow a line that already has words is shrunk to fit the
		/// remaining space, as long as the pattern width adjustment fits.
		/// </summary>
		protected override int shrink(AreaStack stack, int widthSoFar, int proposedWidth, int lineWidth, FFOLine currentLine, FInlineLevelNode word)
		{
			FOLeader leader = (FOLeader)word;
			if (proposedWidth > lineWidth)
			{
				// There will be a line wrap now because of this element on the line...
				if (!currentLine.getHasNoWords())
				{
					// Leader patterns with space > lineWidth will get cut off if we don't consider them
					// fully shrinkable when calculating reduceWidthToNonfixed. 
					// They could then be truncated to 0 length if not enough space is available.
					int spaceLeft = lineWidth - widthSoFar;
					Property p = leader.@get(Ids.LEADER_PATTERN_WIDTH);
					int leaderPatternWidthAdjust = 0;
					if (!p.getIsAuto(leader))
					{
						leaderPatternWidthAdjust = p.getMps(currentLine);
					}
					// An auto adjustment counts as 0, so the leader is always reduced in that
					// case, possibly down to zero length.
					if (leaderPatternWidthAdjust <= spaceLeft)
					{
						leader.reduceWidthTo(spaceLeft, true);
					}
					// The proposed width is recomputed from the leader's width, whether or not it
					// was reduced.
					proposedWidth = widthSoFar + leader.allocation_ipd;
				}
			}
			return proposedWidth;
		}
    }
}
