/*
 * A rectangle filled with one colour, sized from two corners and drawn by FilledRectangleWriter.
 */
using ibex4.color;
using ibex4.destinations.pdf.writers;
using ibex4.interfaces;
using ibex4.renderer;

namespace ibex4.logical;

internal class FilledRectangle : GraphicObjectWithAttributes
{
	/// <summary>
	/// The y axis grows upward: corners (0,100) and (50,20) give a rectangle 50 wide and 80 high.
	/// </summary>
	public FilledRectangle(FRenderingContext rc, XY top_left, XY bottom_right, FOColour color) : base(rc)
	{
		this.allocation_ipd = bottom_right.ax - top_left.ax;
		this.allocation_block_progression_dimension = top_left.ay - bottom_right.ay;
		background_color = color;
	}

	public override IPDFWriter getWriter()
	{
		return new FilledRectangleWriter();
	}
}
