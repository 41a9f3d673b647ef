/*
 * Leader inline whose pattern and rule style are resolved once into an eLeaderStyle. Its width
 * starts from the optimum of leader-length but can be capped through reduceWidthTo or
 * setCalculatedMaxWidth, and expandFirstCharBy lets alignment widen it by a replaceable offset.
 * getStart gives the vertical start used for rule-based styles, height comes from the line-height
 * optimum, and it never keeps with neighbours or counts as whitespace.
 */
using System;
using ibex4.constants;
using ibex4.destinations.pdf.writers;
using ibex4.interfaces;
using ibex4.logical;
using ibex4.properties.generated;
using ibex4.renderer;
using ibex4.utils.columnwidthcalcs;

namespace ibex4.formattingobjects.inline
{
	internal class FOLeader : FPCDATA, AnObjectWhichShouldBeEmpty, IPDFWritable 
	{ 
		public FOLeader( FRenderingContext rc):base(rc) {
		}
		public void setContainingRefAreaStartEdge(int edge)
		{
			// For skewed reference areas.
			this._containingReferenceAreaStartEdgeIsSet = true;
		}
		public void setDeferrmentAdjustment(int adjustment)
		{
			this._amountOfDeferrementAdjustmentX = adjustment;
		}
		public int index;
		public int _amountOfDeferrementAdjustmentX;
		public bool _containingReferenceAreaStartEdgeIsSet;
		private int _calculatedMaxWidth;
		public int leading_alignment_offset;
		private eLeaderStyle _style;
		public eLeaderStyle getStyle()
		{
			// Resolved once and cached; unknown marks the cache as empty.
			if (this._style == eLeaderStyle.unknown)
			{
				// A pattern of rule picks a style from rule-style, with any other rule-style
				// giving solid. Patterns dots and space map directly, and any other pattern stays
				// solid.
				string style = this.@get(Ids.LEADER_PATTERN).getString(this);
				string rule_style = this.@get(Ids.RULE_STYLE).getString(this);
				this._style = eLeaderStyle.solid;
				if ("rule".Equals(style))
				{
					if ("dotted".Equals(rule_style))
					{
						this._style = eLeaderStyle.dots;
					}
					else if ("dashed".Equals(rule_style))
					{
						this._style = eLeaderStyle.dashes;
					}
					else if ("double".Equals(rule_style))
					{
						this._style = eLeaderStyle.double_line;
					}
					else
					{
						this._style = eLeaderStyle.solid;
					}
				}
				else if ("dots".Equals(style))
				{
					this._style = eLeaderStyle.dots;
				}
				else if ("space".Equals(style))
				{
					this._style = eLeaderStyle.space;
				}
			}
			return this._style;
		}
        public override HeightSource getHeightSource() {

			return HeightSource.FontSize;
		}
		public override bool getIsWhitespace()
		{
			return false;    // don't bring it forward with following whitespace, or it can 'swallow up' the next word.
		}
		public override bool getIsNonBreakingWhitespace()
		{
			return false;
		}
        public override void calculateWidth(FRenderingContext rc, FInlineLevelNode previousOnLine) {
			int leader_length = ((LeaderLengthProperty)this.@get(Ids.LEADER_LENGTH)).@get(Ids.OPTIMUM).getMps(this);
			// The optimum length applies unless a smaller cap was set. Example: with cap 0 and
			// optimum 12000 the width becomes 12000; with cap 5000 the width set by reduceWidthTo
			// is kept.
			if (_calculatedMaxWidth == 0 || _calculatedMaxWidth > leader_length)
			{
				this.allocation_ipd = leader_length;
			}
		}
		public override int recalculateWidth()
		{
			return this.allocation_ipd;
		}
		public override int expandFirstCharBy(int increase)
		{
			// The previous offset is undone before the new one is added, so repeated calls do not
			// stack. Example: 10000 with increase 2000 gives 12000; a second call with 500 gives
			// 10500.
			this.allocation_ipd -= this.leading_alignment_offset; // Remove any previous offset changes
			this.leading_alignment_offset = increase;
			this.allocation_ipd += increase;
			return increase;
		}
		public XY getStart()
		{
			// The x value is the left edge. Only solid, dashes and double_line move y: up by
			// above_baseline, and by half the thickness when it exceeds 1000. Example: thickness
			// 2000 gives -above_baseline - 1000.
			XY retval = new XY(this.allocation_offset_left_edge, 0);
			switch (this.getStyle())
			{
				case eLeaderStyle.dashes:
				case eLeaderStyle.double_line:
				case eLeaderStyle.solid:
					{
						// Only deal with these ones -- leave the others at 0.
						retval.ay = retval.ay - this.above_baseline;
						int thickness = this.@get(Ids.RULE_THICKNESS).getMps(this);
						if (thickness > 1000)
							retval.ay = retval.ay - (thickness / 2)*1;
						break;
					}
			}
			return retval;
		}
		public override int recalculateBlockProgressionDimension() {
	
			this.allocation_block_progression_dimension = this.@get(Ids.LINE_HEIGHT).@get(Ids.OPTIMUM).getMps(this);
			return this.allocation_block_progression_dimension;
		}
		public void reduceWidthTo(int mps, bool force)
		{
			// Sets both widths and records the cap, so a later calculateWidth with a larger
			// optimum leaves this width in place.
			this.content_ipd = this.allocation_ipd = mps;
			_calculatedMaxWidth = mps;
		}
		public void setCalculatedMaxWidth(int mps)
		{
			this._calculatedMaxWidth = mps;
		}
		public int getCalculatedMaxWidth()
		{
			return this._calculatedMaxWidth;
		}
		public override IPDFWriter getWriter()
		{
			return new LeaderWriter();
		}
	    public override bool getNaturalLanguageBreaksKeepWithNext() {
			return false;
		}
		public override bool getNaturalLanguageBreaksKeepWithPrev() {
			return false;
		}
        public override AutoData getCalculateAutoDataImpl(FRenderingContext rc, int depth)
        {
			// When leader-length is set directly on this node, that length serves as both the
			// longest word and the total of all words.
			if(GetHasPropertyNotInherited(Ids.LEADER_LENGTH))
            {
				var data = new AutoData() { longest_word_mps = @get(Ids.LEADER_LENGTH).getMps(this) };
				data.all_words_mps = data.longest_word_mps;
				return data;
            }
			return base.getCalculateAutoDataImpl(rc, depth);
        }
    }
}
