/*
 * End marker of an inline. create builds it with the inline's attributes but no end space, margin
 * or padding properties, then computes traits and width. Because it always retains its end border,
 * its width is right padding plus end border width, and it writes nothing.
 */
using ibex4.destinations.pdf.writers;
using ibex4.interfaces;
using ibex4.properties.generated;
using ibex4.renderer;

namespace ibex4.formattingobjects.inline
{
	internal class InlineEndMarker : InlineMarker, IPDFWritable
	{
		public InlineEndMarker(FRenderingContext rc, FOInline owner) : base(rc, owner) {
		}
		public static InlineEndMarker create(FRenderingContext rc, BlockLevelNode parent, FOInline the_inline) {
			InlineEndMarker endMarker = new InlineEndMarker( rc, the_inline);
			// The parent is set before attributes are copied and traits computed, so calcTraits
			// can resolve against the block.
			endMarker.setParent(parent);
			endMarker.appendAttributesFrom(the_inline);
			endMarker.removeSpaceEndAttributes();
			endMarker.calcTraits();
			endMarker.calculateWidth(rc, null);
			return endMarker;
		}
		public IPDFWriter getWriter()
		{
			return new NullWriter();
		}
		/// <summary>
		/// InlineMarker's constructor reads this, so _retain_end_border is always true for end
		/// markers.
		/// </summary>
		protected override bool getAlwaysRetainEndBorder()
		{
			return true;
		}
		public override void calculateWidth(FRenderingContext rc, FInlineLevelNode previousOnLine) {
			this.allocation_ipd = this.padding_right;
			if (_retain_end_border) {
				this.allocation_ipd = this.allocation_ipd + this.getBorderWidthEnd() ;
			}
			this.content_ipd = this.allocation_ipd;
		}

	}
}
