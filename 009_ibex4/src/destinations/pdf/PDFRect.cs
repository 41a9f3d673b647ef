/*
 * A filled rectangle graphic. When a transform is set, drawing is wrapped in a pushed graphics
 * state with that transform applied, and the text state is reset after every draw.
 */
using ibex4.interfaces;
using ibex4.renderer;
using ibex4.color;

namespace ibex4.destinations.pdf;

class PDFRect : GraphicObject, IWriteable_NeedsPageState, IHasSubPriority
{
    /// <summary>
    /// Position and size go to graphicsFilledRectangle untransformed; the transform acts through
    /// the graphics state.
    /// </summary>
    private int _x;
    private int _y;
    private int _width_mps;
    private int _height_mps;
    private FOColour _fill_color;

    public override void writeAsPDF(FRenderingContext rc, FTextState pts)
    {

        if (_transform != null)
        {
            pts.pushGraphicsState(rc);
            pts.translate(rc, _transform);
        }

        pts.graphicsFilledRectangle(rc, _x, _y, _width_mps, _height_mps, _fill_color);

        if (_transform != null)
        {
            pts.popGraphicsState(rc);
        }

        pts.reset(rc);
    }

    public int getX()
    {
        return _x;
    }

    public int getY()
    {
        return _y;
    }

    public int getWidthMps()
    {
        return _width_mps;
    }

    public int getHeightMps()
    {
        return _height_mps;
    }

    public FOColour getFillColor()
    {
        return _fill_color;
    }

    public PDFRect(int x, int y, int width, int height, FOColour fillColor)
    {
        _x = x;
        _y = y;
        _width_mps = width;
        _height_mps = height;
        _fill_color = fillColor;
    }

    /// <summary>
    /// A higher y gives a lower sub-priority, and x breaks ties through getSubSubPriority; for
    /// example, y 500 yields -500.
    /// </summary>
    public int getSubPriority()
    {
        return -_y;
    }

    public int getSubSubPriority()
    {
        return _x;
    }
}
