/*
 * A line segment between two absolute points, with a width and a colour, drawn by SegmentWriter.
 */
using ibex4.color;
using ibex4.destinations.pdf.writers;
using ibex4.interfaces;
using ibex4.renderer;

namespace ibex4.logical;

internal class Segment : GraphicObjectWithAttributes, IPDFWritable
{
	/// <summary>
	/// The end points are stored exactly as passed, with no reordering.
	/// </summary>
	public int absoluteX1, absoluteY1, absoluteX2, absoluteY2;
	public int lineWidth;

	public Segment(FRenderingContext rc) : base(rc)
	{
	}

	/// <summary>
	/// The stroke colour is kept in background_color; the XY overload just unpacks ax and ay into
	/// this one.
	/// </summary>
	public static Segment absolute(FRenderingContext rc, int x1, int y1, int x2, int y2, int lineWidth, FOColour color)
	{
		var result = new Segment(rc);
		result.background_color = color;
		result.absoluteX1 = x1;
		result.absoluteX2 = x2;
		result.absoluteY1 = y1;
		result.absoluteY2 = y2;
		result.lineWidth = lineWidth;
		return result;
	}

	public static Segment absolute(FRenderingContext rc, XY start, XY end, int lineWidth, FOColour c)
	{
		return absolute(rc, start.ax, start.ay, end.ax, end.ay, lineWidth, c);
	}

	public override IPDFWriter getWriter()
	{
		return new SegmentWriter();
	}
}
