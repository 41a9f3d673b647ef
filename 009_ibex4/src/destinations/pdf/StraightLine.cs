/*
 * Strokes one line segment inside its own pushed graphics state: it applies the transform, an
 * optional colour and the width, moves and draws the line, then pops the state.
 */
using ibex4.interfaces;
using ibex4.renderer;
using ibex4.color;

namespace ibex4.destinations.pdf;

class StraightLine : GraphicObject, IWriteable_NeedsPageState
{
    private int startXMps;
    private int endXMps;
    private int startYMps;
    private int endYMps;
    private int widthMps;
    private FOColour _color;

    public override void writeAsPDF(FRenderingContext rc, FTextState pts)
    {
        pts.pushGraphicsState(rc);
        pts.translate(rc, _transform);

        // A null colour leaves the stroking colour of the enclosing state in effect.
        if (_color != null)
        {
            pts.setStrokingColor(rc, _color);
        }

        // The width is set as the stroke width and is also passed to lineTo.
        pts.setStrokeWidth(rc, widthMps);
        pts.moveTo(rc, startXMps, startYMps);
        pts.lineTo(rc, endXMps, endYMps, widthMps);
        pts.popGraphicsState(rc);
    }

    public StraightLine(int x1,
                        int y1,
                        int x2,
                        int y2,
                        int width,
                        FOColour pcolor)
    {
        startXMps = x1;
        endXMps = x2;
        startYMps = y1;
        endYMps = y2;
        widthMps = width;
        _color = pcolor;
    }
}
