/*
 * When written, closes a graphics state that an earlier graphic object pushed.
 */
using ibex4.renderer;

namespace ibex4.destinations.pdf;

class TransformPop : GraphicObject
{
    public TransformPop() : base() { }

    public override void writeAsPDF(FRenderingContext rc, FTextState pts)
    {
        pts.popGraphicsState(rc);
    }
}
