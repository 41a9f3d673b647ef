/*
 * Ends a clip by popping the graphics state that a clipping push opened.
 */
using ibex4.renderer;

namespace ibex4.destinations.pdf;

class PDFClippingRectPop : GraphicObject
{
    public override void writeAsPDF(FRenderingContext rc, FTextState pts)
    {
        pts.popGraphicsState(rc);
    }
}
