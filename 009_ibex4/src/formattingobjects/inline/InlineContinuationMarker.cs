/*
 * Marker that reopens an inline on a continued line. Its width is the left padding, plus the start
 * border only when that border is retained.
 */
using ibex4.destinations.pdf.writers;
using ibex4.interfaces;
using ibex4.renderer;

namespace ibex4.formattingobjects.inline
{
	internal class InlineContinuationMarker : InlineStartOrContinueMarker, IPDFWritable
	{
		public InlineContinuationMarker( FRenderingContext rc, FOInline owner) : base(rc, owner) { }
		/// <summary>
		/// Example: padding 2000 and a retained border of 500 give 2500 for both allocation and
		/// content width.
		/// </summary>
		public override void calculateWidth(FRenderingContext rc, FInlineLevelNode previousOnLine)
		{
			this.allocation_ipd = padding_left;
			if (this._retain_start_border)
			{
				this.allocation_ipd += this.getBorderStartWidth();
			}
			this.content_ipd = this.allocation_ipd;
		}

		public IPDFWriter getWriter()
		{
			return WriterFactory.continuationStartMarkerWriter;
		}
	}
}
